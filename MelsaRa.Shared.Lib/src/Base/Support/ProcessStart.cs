using System.Diagnostics;
using System.Linq;
using System.Windows;

namespace MelsaRa.Shared.Lib.Base.Support;

public static class ProcessStart
{
    /// <summary>
    /// Restarts the application: gives up the single-instance claim, starts the program again
    /// with args (elevated when runAsAdministrator) and shuts this instance down.
    /// </summary>
    public static void StartApp(bool runAsAdministrator, string[] args)
    {
        var startInfo = new ProcessStartInfo(Process.GetCurrentProcess().MainModule.FileName, string.Join(" ", args.Select(Quote)))
        {
            UseShellExecute = true,
            Verb = runAsAdministrator ? "runas" : string.Empty
        };

        SingleInstance.Current?.DeInitialize();
        Process.Start(startInfo);
        Application.Current?.Shutdown();
    }

    private static string Quote(string arg)
    {
        return arg.Length > 0 && arg.IndexOfAny(new[] { ' ', '\t', '"' }) < 0 ? arg : "\"" + arg.Replace("\"", "\\\"") + "\"";
    }
}
