/*
 * Opens the registration wizard as a modal dialog and connects its callbacks to the app's license
 * wrapper and main window. LaunchRegWizard stores both objects in fields first, because the
 * callbacks read them later. The wizard can then ask for the current license, check or register
 * what the user typed, or open the purchase page. When the wizard closes, the main window
 * refreshes its license display.
 */
global using ProductURI = MelsaRa.DiskStat.WinApp.ProductURI;
using MelsaRa.License.RegWizardLib.Logic;
using MelsaRa.License.SharedLib;
using MelsaRa.Shared.Lib.UI.Support;
using System;
using System.Linq;

namespace MelsaRa.DiskStat.WinApp.Licensing
{
    using MelsaRa.DiskStat.WinApp.Main;
    using MelsaRa.License.RegWizardLib.UIElements.Helper;

    class RegWizardWrapper
	{
		// RegWizardWrapper
		// This class is used to launch the License Manager RegWizard, passing necessary information to the RegWizard.
		// The License Manager RegWizard gets all the license info from the DiskStat's own licensing system.

		LicenseWrapper License;
		MainWindow MainWindow;

		public void LaunchRegWizard(MainWindow mainWindow, LicenseWrapper license)
		{
			// Only the window is required. A null license is accepted, and then the license
			// callbacks return null or do nothing.
			MainWindow = mainWindow ?? throw new ArgumentNullException(nameof(mainWindow));
			License = license;
			var regWizardInfo = new RegWizardInfo
			{
				GetLicenseCallback = GetLicense,
				CheckLicenseCallback = CheckLicenseEntered,
				RegisterLicenseCallback = RegisterLicenseEntered,
				BuyNowCallback = BuyNow,
				ProductImage = "pack://application:,,,/Resources/appicon.ico".PathToIconSource(new System.Drawing.Size(48, 48)),
				ProductName = "O&O DiskStat",
				ProductVersion = MelsaRa.Shared.Lib.Base.Config.Product.VersionWithoutRevision
			};

			new RegWizard() { RegWizardInfo = regWizardInfo,
				CloseCallback = CloseControl }.ShowDialog();
		}

		void CloseControl()
		{
			MainWindow?.UpdateLicenseInMainWindow();
		}

		OOLicenseResult GetLicense()
		{
			return License?.CheckLicenseLocal();
		}

		OOLicenseResult CheckLicenseEntered(string license)
		{
			return License?.CheckLicenseEntered(license);
		}

		void RegisterLicenseEntered(string license, string email)
		{
			License?.RegisterLicenseEntered(license, email);
		}

		void BuyNow()
		{
			Browser.OpenBrowser(ProductURI.BuyNowURI);
		}
	}
}
