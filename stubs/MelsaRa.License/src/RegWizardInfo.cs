// Stand-in for the registration wizard's input: the product shown and the program's licence callbacks.
using System;
using System.Windows.Media;
using MelsaRa.License.SharedLib;

namespace MelsaRa.License.RegWizardLib.Logic
{
    public class RegWizardInfo
    {
        public Func<OOLicenseResult> GetLicenseCallback { get; set; }
        public Func<string, OOLicenseResult> CheckLicenseCallback { get; set; }
        public Action<string, string> RegisterLicenseCallback { get; set; }
        public Action BuyNowCallback { get; set; }
        public ImageSource ProductImage { get; set; }
        public string ProductName { get; set; }
        public string ProductVersion { get; set; }
    }
}
