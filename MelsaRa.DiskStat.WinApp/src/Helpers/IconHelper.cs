using System;
using System.Drawing;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace MelsaRa.DiskStat.WinApp.Helpers
{
    public static class IconHelper
    {
        /// <summary>
        /// Returns null when no icon is found for the file; otherwise the icon is converted to a
        /// WPF image.
        /// </summary>
        public static ImageSource FindIconForFilename(string fileName, IconReader.IconSize size)
        {
            var icon = IconReader.GetFileIcon(fileName, size, false);
            if (icon == null)
                return null;
            return icon.ToImageSource();
        }

        public static ImageSource GetComputerIcon()
        {
            var icon = IconReader.GetComputerIcon();
            if (icon == null)
                return null;
            return icon.ToImageSource();
        }

        /// <summary>
        /// The pack URI resolves only if the png is built into the application as a resource;
        /// otherwise creating the image throws.
        /// </summary>
        public static ImageSource GetDrivesIcon()
        {
            // Error CA1416: The call site is reachable on all platforms. 'Bitmap' is unsupported on: 'ios', 'maccatalyst', 'tvos'
            // so we use the default image within WPF
            return new BitmapImage(new Uri("pack://application:,,,/Resources/icons/drives16.png"));
        }

        /// <summary>
        /// Same rule as above: the png must be built in as a resource.
        /// </summary>
        public static ImageSource GetNetworkIcon()
        {
            // Error CA1416: The call site is reachable on all platforms. 'Bitmap' is unsupported on: 'ios', 'maccatalyst', 'tvos'
            // so we use the default image within WPF
            return new BitmapImage(new Uri("pack://application:,,,/Resources/icons/networkdrives16.png"));
        }

        /// <summary>
        /// link is passed to IconReader unchanged. Returns null when no icon is found.
        /// </summary>
        public static ImageSource FindIconForFolder(string folderName, IconReader.IconSize size, bool link)
        {
            var icon = IconReader.GetFolderIcon(folderName, size, link);
            if (icon == null)
                return null;
            return icon.ToImageSource();
        }

        /// <summary>
        /// The three default icons need no path; they return the shell's generic stock icons.
        /// </summary>
        public static ImageSource GetDefaultDriveIcon()
        {
            return GetStockIcon((uint)DefaultIcons.SHSTOCKICONID.SIID_DRIVEFIXED);
        }

        public static ImageSource GetDefaultFolderIcon()
        {
            return GetStockIcon((uint)DefaultIcons.SHSTOCKICONID.SIID_FOLDER);
        }

        public static ImageSource GetDefaultFileIcon()
        {
            return GetStockIcon((uint)DefaultIcons.SHSTOCKICONID.SIID_DOCASSOC);
        }

        
        /// <summary>
        /// Default icons always come in the small size.
        /// </summary>
        private static ImageSource GetStockIcon(uint type)
        {
            return DefaultIcons.GetStockIconSmall(type).ToImageSource();
        }

        /// <summary>
        /// Int32Rect.Empty takes the whole icon, and FromEmptyOptions keeps its native size. Each
        /// caller hands in a cloned icon of its own, which is disposed once the image source holds
        /// a copy of its bitmap.
        /// </summary>
        private static ImageSource ToImageSource(this Icon icon)
        {
            using (icon)
            {
                return Imaging.CreateBitmapSourceFromHIcon(icon.Handle, System.Windows.Int32Rect.Empty,
                    System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
            }
        }

        public static ImageSource ToImageSource(this System.Drawing.Bitmap bitmap)
        {
            IntPtr icon = bitmap.GetHicon();

            ImageSource imageSource = Imaging.CreateBitmapSourceFromHIcon(icon, System.Windows.Int32Rect.Empty,
                System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
            // GetHicon makes a native icon that only DestroyIcon releases.
            DefaultIcons.DestroyIcon(icon);
            return imageSource;
        }
    }
}
