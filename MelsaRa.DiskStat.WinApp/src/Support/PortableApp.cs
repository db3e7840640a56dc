/*
 * Decides once whether the app runs as a portable copy. It is treated as portable when its
 * uninstall key is absent from the local machine registry.
 */
using Microsoft.Win32;

namespace MelsaRa.DiskStat.WinApp.Support
{
    public static class PortableApp
    {
        private const string UninstallPath =
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{EDAF64CE-D813-4B80-8419-6A762728366F}";

        /// <summary>
        /// Null means not checked yet. The first read of IsPortable fills it, and later reads use
        /// the cached value.
        /// </summary>
        private static bool? _IsPortable;

        public static bool IsPortable
        {
            get
            {
                if (!_IsPortable.HasValue)
                {
                    CheckRegistry();
                }

                return _IsPortable == true;
            }
        }

        private static void CheckRegistry()
        {
            using (RegistryKey uninstallKey =
                   RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default)
                       .OpenSubKey(UninstallPath))
            {
                // A missing key means no installer entry was found, so the app counts as portable.
                _IsPortable = uninstallKey == null;
            }
        }


    }
}
