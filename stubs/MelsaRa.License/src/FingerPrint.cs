// Stand-in for the licence client's machine fingerprint: the machine name, read locally.
using System;

namespace MelsaRa.License.ClientLib
{
    public static class FingerPrint
    {
        public static string MachineID => Environment.MachineName;
    }
}
