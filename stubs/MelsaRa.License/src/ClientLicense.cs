// Stand-in for the maker's licence client: the licence server cannot be had, so it always refuses and reaches no network.
using System;
using MelsaRa.License.SharedLib;

namespace MelsaRa.License.ClientLib
{
    public class ClientLicense
    {
        public ClientLicense(Guid productId) { }

        /// <summary>The stored licence as the caller keeps it; nothing here can decrypt or verify it.</summary>
        public string EncryptedLicense { get; set; }

        /// <summary>Called with the licence to be kept whenever the stored licence changes.</summary>
        public Action<string> SaveEncryptedLicenseCallback { get; set; }

        /// <summary>Null: no stored or entered licence can be verified without the server.</summary>
        public OOLicenseResult GetLicenseResult() => null;

        /// <summary>Would ask the licence server; there is none, so the stored licence stays as it is.</summary>
        public void CheckLicense() { }

        /// <summary>The key is accepted but never leads to a licence.</summary>
        public void SetLicenseEntered(string license) { }

        public void SetEmailEntered(string email) { }

        /// <summary>Would register the entered key with the server; there is none, so nothing is issued.</summary>
        public void RegisterLicense() { }

        /// <summary>Drops the stored licence and hands the empty one to the save callback.</summary>
        public void RevokeLicense()
        {
            EncryptedLicense = string.Empty;
            SaveEncryptedLicenseCallback?.Invoke(EncryptedLicense);
        }
    }
}
