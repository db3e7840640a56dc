// Stand-in for the registration wizard's image helper: loads the icon frame nearest the wanted size.
using System;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace MelsaRa.License.RegWizardLib.UIElements.Helper
{
    public static class IconHelper
    {
        public static ImageSource PathToIconSource(this string path, System.Drawing.Size size)
        {
            var decoder = BitmapDecoder.Create(new Uri(path, UriKind.RelativeOrAbsolute), BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
            return decoder.Frames.OrderBy(f => Math.Abs(f.PixelWidth - size.Width) + Math.Abs(f.PixelHeight - size.Height)).First();
        }
    }
}
