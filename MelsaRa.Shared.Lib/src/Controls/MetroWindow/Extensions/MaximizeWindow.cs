using System.Windows;

namespace MelsaRa.Shared.Lib.Controls.MetroWindow.Extensions;

public static class MaximizeWindow
{
    /// <summary>
    /// Call once the window has its handle (OnSourceInitialized). The callers have a system
    /// frame, which the system keeps to the work area when maximised, so nothing is left to do.
    /// </summary>
    public static void Initialize(Window window)
    {
    }
}
