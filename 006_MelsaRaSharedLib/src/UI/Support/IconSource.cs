using System;
using System.IO;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace MelsaRa.Shared.Lib.UI.Support;

public static class IconSource
{
    /// <summary>
    /// Image of the icon file at path (a pack URI or a file path) in the size nearest to the
    /// given one, e.g. the 48x48 picture of an .ico.
    /// </summary>
    public static ImageSource PathToIconSource(this string path, System.Drawing.Size size)
    {
        var uri = new Uri(path, UriKind.RelativeOrAbsolute);
        using (Stream stream = uri.IsAbsoluteUri && uri.Scheme == "pack" ? Application.GetResourceStream(uri).Stream : File.OpenRead(path))
        using (var icon = new System.Drawing.Icon(stream, size))
        {
            BitmapSource source = Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            source.Freeze();
            return source;
        }
    }
}
