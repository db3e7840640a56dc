// Stand-in for the registration wizard's image helper: hands on to the shared library's PathToIconSource.
using System.Windows.Media;
using MelsaRa.Shared.Lib.UI.Support;

namespace MelsaRa.License.RegWizardLib.UIElements.Helper
{
    public static class IconHelper
    {
        public static ImageSource PathToIconSource(this string path, System.Drawing.Size size) => IconSource.PathToIconSource(path, size);
    }
}
