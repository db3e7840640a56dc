/*
 * Fills a centered about window from three sources: the product version string, operating system
 * details read from SystemInfo, and an optional license result whose flags decide which license
 * rows are visible. The constructor runs the whole setup once, so the window shows what was read
 * when it opened. Closing with OK sets DialogResult to true. A confirmed license revocation
 * instead logs a masked serial, runs the owner's RevokeLicenseCallback under a wait cursor and
 * closes with ShowRegWizard set, for the caller to read afterwards.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using MelsaRa.DiskStat.WinApp.Properties;
using MelsaRa.License.SharedLib;
using MelsaRa.Shared.Lib;
using MelsaRa.Shared.Lib.Base;
using MelsaRa.Shared.Lib.Base.Logging;
using MelsaRa.Shared.Lib.UI.Dialogs;
using MelsaRa.Shared.Lib.UI.Support;

namespace MelsaRa.DiskStat.WinApp.Dialogs
{
    /// <summary>
    /// Interactionslogik für AboutDialog.xaml
    /// </summary>
    public partial class AboutDialog 
    {
        /// <summary>
        /// Only a confirmed revocation sets this; it stays false when the window is closed with OK,
        /// so the caller can tell the two exits apart.
        /// </summary>
        public bool ShowRegWizard { get; private set; }

        /// <summary>
        /// The owner assigns this before showing the dialog; when it is null, a revocation still
        /// logs, closes and sets ShowRegWizard but revokes nothing here.
        /// </summary>
        public Action RevokeLicenseCallback { get; set; }

        public AboutDialog(OOLicenseResult licenseResult)
        {
            InitializeComponent();
            CenteredWindow.Set(this);

            // Runs after InitializeComponent because it writes to named elements created from the
            // XAML.
            Init_About(licenseResult);
        }


        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void Init_About(OOLicenseResult licenseResult)
        {
            Version.Text = Shared.Lib.Base.Config.Product.VersionString;

            UpdateSysInfoInAbout();

            UpdateLicense(licenseResult);
        }

        private void Hyperlink_RequestNavigate_EULA(object sender, RequestNavigateEventArgs e)
        {
            var dlg = new EULADialog(true);
            dlg.ShowDialog();

            e.Handled = true;
        }

        private void Hyperlink_RequestNavigate_Homepage(object sender, RequestNavigateEventArgs e)
        {
            Browser.OpenBrowser(ProductURI.HomeURI);

            e.Handled = true;
        }

        private void UpdateSysInfoInAbout()
        {
            string.Format(CultureInfo.InvariantCulture, Properties.Resources.SysInfo_WindowsVersion, SystemInfo.Major, SystemInfo.Minor, SystemInfo.Build);

            WindowsVersion_Edition.Text = SystemInfo.ProductName;

            // An empty ReleaseId hides both label and value; Hidden rather than Collapsed keeps
            // their grid space, so the layout does not shift.
            if (string.IsNullOrEmpty(SystemInfo.ReleaseId))
            {
                WindowsVersion_Version_Label.Visibility = Visibility.Hidden;
                WindowsVersion_Version.Visibility = Visibility.Hidden;
            }
            else
            {
                WindowsVersion_Version.Text = SystemInfo.ReleaseId;
            }

            // Joins build and update revision with a dot, e.g. Build 19045 and UBR 3803 give
            // 19045.3803.
            WindowsVersion_OSBuild.Text = string.Format(CultureInfo.InvariantCulture, "{0}.{1}", SystemInfo.Build, SystemInfo.UBR);

            if (string.IsNullOrEmpty(SystemInfo.Codename))
            {
                WindowsVersion_Codename_Label.Visibility = Visibility.Hidden;
                WindowsVersion_Codename.Visibility = Visibility.Hidden;
            }
            else
            {
                WindowsVersion_Codename.Text = SystemInfo.Codename;
            }

            // Any processor architecture other than X86 is shown with the x64 text.
            WindowsVersion_SystemType.Text = string.Format(CultureInfo.InvariantCulture, "{0}, {1}",
                SystemInfo.Is64BitOperatingSystem ? Properties.Resources.SystemInfo_OS_64bit : Properties.Resources.SystemInfo_OS_32bit,
                SystemInfo.GetProcessorArchitecture == System.Reflection.ProcessorArchitecture.X86 ? Properties.Resources.SystemInfo_PROC_x86 : Properties.Resources.SystemInfo_PROC_x64);
        }


        private void About_LicenseRevoke_Click(object sender, RoutedEventArgs e)
        {
            // Anything but Yes, including closing the message box, returns with no logging and no
            // state change.
            if (MessageBoxEx.Show(Properties.Resources.About_LicenseRevoke_Msg_Text, Properties.Resources.About_LicenseRevoke_Msg_Title, MessageBoxButton.YesNo, MessageBoxImage.Warning) != MessageBoxResult.Yes) 
                return;
            // Reads the serial back from the text filled by UpdateLicense and masks it before
            // logging.
            Internals.Log?.Warning(Properties.Resources.About_LicenseRevoke_Msg_Log, MaskSerial(About_LicenseNumber.Text));

            // The wait cursor is restored when the using block ends, even if the callback throws;
            // in that case ShowRegWizard stays false and the window stays open.
            using (new WaitCursor())
                RevokeLicenseCallback?.Invoke();

            ShowRegWizard = true;
            Close();
        }

        private static string MaskSerial(string serial)
        {
            // Null or empty serials and serials of four characters or fewer are returned unmasked.
            if (string.IsNullOrEmpty(serial) || serial.Length <= 4)
                return serial;
            // Keeps the last four characters, so the nine-character "ABCD-1234" becomes
            // "*****1234".
            return new string('*', serial.Length - 4) + serial.Substring(serial.Length - 4);
        }

        private void UpdateLicense(OOLicenseResult licenseResult)
        {
            // Without a license result the whole license area is hidden and the serial text is
            // never set.
            if (licenseResult == null)
            {
                LicenseGrid.Visibility = Visibility.Hidden;
                return;
            }

            LicenseGrid.Visibility = Visibility.Visible;

            // Type
            if (licenseResult.IsPerpetual)
            {
                About_LicenseType.Visibility = Visibility.Hidden;
                About_LicenseType_Label.Visibility = Visibility.Hidden;
            }
            else
            {
                About_LicenseType.Visibility = Visibility.Visible;
                About_LicenseType_Label.Visibility = Visibility.Visible;

                // Subscription wins over trial when both flags are set; if neither is set, the
                // none text is shown.
                About_LicenseType.Text = licenseResult.IsSubscription ? Properties.Resources.About_LicenseType_Subscription : licenseResult.IsTrial ? Properties.Resources.About_LicenseType_Trial : Properties.Resources.About_LicenseType_None;
            }

            // End time
            if (licenseResult.IsPerpetual)
            {
                About_LicenseEndTime_Label.Visibility = Visibility.Hidden;
                About_LicenseEndTime.Visibility = Visibility.Hidden;
            }
            else
            {
                About_LicenseEndTime_Label.Visibility = Visibility.Visible;
                About_LicenseEndTime.Visibility = Visibility.Visible;

                // "D" is the long date pattern of the current culture.
                About_LicenseEndTime.Text = licenseResult.LicenseEndTimeLocal.ToString("D", CultureInfo.CurrentCulture);
            }

            // revoke
            if (licenseResult.IsTrial)
            {
                // Trial licenses hide the serial label and its panel.
                About_LicenseNumber_Label.Visibility = Visibility.Hidden;
                About_LicenseNumber_Panel.Visibility = Visibility.Hidden;
            }
            else
            {
                About_LicenseNumber_Label.Visibility = Visibility.Visible;
                About_LicenseNumber_Panel.Visibility = Visibility.Visible;

                Title = Properties.Resources.ApplicationName;
            }

            // Serial
            About_LicenseNumber.Text = licenseResult.SerialNoWithDashes;
        }
    }
}
