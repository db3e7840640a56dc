global using Config = MelsaRa.DiskStat.LibEngine.Configuration.AppConfig;
using MelsaRa.License.ClientLib;
using MelsaRa.License.SharedLib;
using System;
using System.Runtime;

namespace MelsaRa.DiskStat.WinApp.Licensing
{
    public class LicenseWrapper
	{
		// LicenseWrapper

		private readonly ClientLicense MIROZO_ClientLicense;

		private static Guid MIROZO_ProductID = new Guid("00000000-0000-0000-0000-000000000000");

		public LicenseWrapper()
		{
			MIROZO_ClientLicense = new ClientLicense(MIROZO_ProductID)
			{
				SaveEncryptedLicenseCallback = SaveEncryptedLicense,
				EncryptedLicense = Config.Settings.License
			};
		}

		/// <summary>
		/// Called back by the client library with the new encrypted licence; it is written to the
		/// settings and saved at once so it survives a restart.
		/// </summary>
		private void SaveEncryptedLicense(string license)
		{
			Config.Settings.License = license;
			Config.Save(forceSave: true);
		}

		public OOLicenseResult CheckLicenseLocal()
		{
			OOLicenseResult lresult = MIROZO_ClientLicense.GetLicenseResult();
			if (lresult is null)
			{
				return null;
			}

			// A result issued for another machine is treated like no licence at all, so callers
			// get null in both cases.
			if (FingerPrint.MachineID != lresult.MachineID)
			{
				return null;
			}

			// Reached only by a result that passed both checks above.
			Config.DoCheckUpdate(lresult.UpdateAvailable);
			return lresult;
		}

		/// <summary>
		/// Sends the entered key to the licence service, then reads the result back through the
		/// same local checks. Null means no usable licence.
		/// </summary>
		public OOLicenseResult CheckLicenseRemote(string license)
		{
			MIROZO_ClientLicense.SetLicenseEntered(license);
			MIROZO_ClientLicense.CheckLicense();
			return CheckLicenseLocal();
		}

		public OOLicenseResult ValidateLicense()
		{
			const string DO_NOT_SEND_SERIAL_NO = "";

			OOLicenseResult lresult = CheckLicenseLocal();
			if (lresult is null)
			{
				// No license information at all
				// Check license without sending a SN
				return CheckLicenseRemote(DO_NOT_SEND_SERIAL_NO);
			}

			// The service is asked again only once the scheduled check time has passed. If that
			// check gives null, the existing result is kept.
			if (lresult.NextCheckTimeLocal < DateTime.Now)
			{
				// We need to check for a new license but only if we can.
				OOLicenseResult otherResult = CheckLicenseRemote(lresult.SerialNo);
				if (otherResult is not null)
					return otherResult;
			}

			return lresult;
		}

		public void RevokeLicense()
		{
			MIROZO_ClientLicense.RevokeLicense();
		}

		public OOLicenseResult CheckLicenseEntered(string license)
		{
			// Kept so a key that turns out invalid does not replace the licence that was in
			// effect.
			string origLicense = MIROZO_ClientLicense.EncryptedLicense;
			OOLicenseResult lresult = CheckLicenseRemote(license);

			// Check license does no throw any exceptions but returns null on error
			// so we have to manually restore the encrypted license back ourself
			if (lresult is not null && !lresult.IsLicenseValid)
			{
				MIROZO_ClientLicense.EncryptedLicense = origLicense;
			}

			return lresult;
		}

		public void RegisterLicenseEntered(string license, string email)
		{
			MIROZO_ClientLicense.SetLicenseEntered(license);
			MIROZO_ClientLicense.SetEmailEntered(email);
			MIROZO_ClientLicense.RegisterLicense();
		}
	}
}
