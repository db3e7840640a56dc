// Stand-in for the licence client's machine fingerprint: a local hash of machine and user name, no network.
using System;
using System.Security.Cryptography;
using System.Text;

namespace MelsaRa.License.ClientLib
{
    public static class FingerPrint
    {
        public static string MachineID { get; } = Compute();

        private static string Compute()
        {
            using (var sha = SHA256.Create())
            {
                var hash = sha.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName + "\\" + Environment.UserName));
                return BitConverter.ToString(hash, 0, 16).Replace("-", "");
            }
        }
    }
}
