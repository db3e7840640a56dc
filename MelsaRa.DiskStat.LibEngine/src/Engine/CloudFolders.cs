/*
 * Finds the current user's local OneDrive folders and tests paths against them. On construction it
 * reads each account subkey under the user's OneDrive registry key. It turns each UserFolder value
 * into a folder\* pattern and stores it in a private FolderCollection. IsCloudObject matches a
 * path against those patterns, and IsCloudObjectExcluded also requires the serialized IsExcluded
 * flag.
 */
using MelsaRa.Shared.Lib.Base.Support;

using System;
using System.IO;
using System.Xml.Serialization;

namespace MelsaRa.DiskStat.LibEngine.Engine
{
    [Serializable]
    public class CloudFolders
    {
        private const string HKCU_OneDriveKey = @"Software\Microsoft\OneDrive\Accounts";

        public bool IsExcluded { get; set; }

        public bool IsCloudObjectExcluded(string path, bool isFolder)
        {
            return (this.IsExcluded && IsCloudObject(path, isFolder));
        }

        public bool IsCloudObject(string path, bool isFolder)
        {
            if (isFolder)
            {
                // Folder paths go through AddMissingDirectorySeperator first; a null result counts
                // as no match.
                var folder = MelsaRa.Shared.Lib.Base.FileEx.FileOps.AddMissingDirectorySeperator(path);
                return folder != null && this.CloudFolderList.Exists(folder);
            }
            else
            {
                return this.CloudFolderList.Exists(path);
            }
        }

        /// <summary>
        /// XmlSerializer handles only public members, so only IsExcluded is persisted. Every
        /// constructor call rebuilds the folder list from the registry, including the one made
        /// during deserialization.
        /// </summary>
        [XmlIgnore]
        private readonly FolderCollection CloudFolderList = new FolderCollection();

        public CloudFolders()
        {
            InitCloudFolders();
        }

        private void InitCloudFolders()
        {
            this.CloudFolderList.Clear();
            this.CloudFolderList.AddRange(GetOneDriveFolders());
        }

        private static FolderCollection GetOneDriveFolders()
        {
            var folderCollection = new FolderCollection();

            try
            {
                // The key is opened read-only. A missing key returns null and yields an empty
                // list.
                using var registryKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(HKCU_OneDriveKey, false);
                if (registryKey != null)
                {
                    foreach (string accountName in registryKey.GetSubKeyNames())
                    {
                        using var accountKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey($@"{HKCU_OneDriveKey}\{accountName}", false);
                        if (accountKey != null)
                        {
                            var userFolder = accountKey.GetValue("UserFolder");
                            if (userFolder != null)
                            {
                                // A UserFolder value that is not a string makes the cast throw.
                                // The catch below then ends the scan and keeps the folders found
                                // so far.
                                folderCollection.Add(GetPathWithWildcard((string)userFolder));
                            }
                        }
                    }
                }
            }
            catch { }

            return folderCollection;
        }

        private static string GetPathWithWildcard(string path)
        {
            return Path.Combine(path, "*");
        }
    }
}
