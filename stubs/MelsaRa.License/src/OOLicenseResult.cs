// Stand-in for the licence client's result type: no licence server can be had, so no instance is ever made.
using System;

namespace MelsaRa.License.SharedLib
{
    public class OOLicenseResult
    {
        // Only a licence server could issue a result; the stand-in never does.
        private OOLicenseResult() { }

        public bool IsLicenseValid { get; }
        public bool IsTrial { get; }
        public bool IsPerpetual { get; }
        public bool IsSubscription { get; }
        public int LicenseDaysLeft { get; }
        public DateTime LicenseEndTimeLocal { get; }
        public DateTime NextCheckTimeLocal { get; }
        public string MachineID { get; }
        public string SerialNo { get; }
        public string SerialNoWithDashes { get; }
        public bool UpdateAvailable { get; }
    }
}
