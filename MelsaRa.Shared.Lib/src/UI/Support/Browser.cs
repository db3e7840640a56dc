using System.Diagnostics;

namespace MelsaRa.Shared.Lib.UI.Support;

public static class Browser
{
    /// <summary>
    /// Opens the address in the default browser, through the shell.
    /// </summary>
    public static void OpenBrowser(string url)
    {
        Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
    }
}
