// Stand-in for the registration wizard's image helper.
using System;
using System.IO;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace MelsaRa.License.RegWizardLib.UIElements.Helper
{
    public static class IconHelper
    {
        /// <summary>
        /// Image of the icon at the pack URI path in the size nearest to the given one, e.g. the
        /// 48x48 picture of an .ico.
        /// </summary>
        public static ImageSource PathToIconSource(this string path, System.Drawing.Size size)
        {
            using (Stream stream = Application.GetResourceStream(new Uri(path, UriKind.RelativeOrAbsolute)).Stream)
            using (var icon = new System.Drawing.Icon(stream, size))
            {
                BitmapSource source = Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                source.Freeze();
                return source;
            }
        }
    }
}
