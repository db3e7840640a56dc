using System;

namespace MelsaRa.Shared.Lib.UI.Support;

public static class HighDPI
{
    /// <summary>
    /// True when the screen runs above 96 dots per inch, i.e. scaled above 100 %.
    /// </summary>
    public static bool IsHighDPI
    {
        get
        {
            IntPtr hdc = NativeMethods.GetDC(IntPtr.Zero);
            try
            {
                return NativeMethods.GetDeviceCaps(hdc, NativeMethods.LOGPIXELSX) > 96;
            }
            finally
            {
                NativeMethods.ReleaseDC(IntPtr.Zero, hdc);
            }
        }
    }
}
