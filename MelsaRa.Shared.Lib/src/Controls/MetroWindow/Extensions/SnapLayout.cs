using System.Windows;

namespace MelsaRa.Shared.Lib.Controls.MetroWindow.Extensions;

public static class SnapLayout
{
    /// <summary>
    /// Call once the window has its handle (OnSourceInitialized). The callers have a system
    /// caption, whose maximise button already opens the Windows 11 snap layouts, so nothing is
    /// left to do.
    /// </summary>
    public static void Initialize(Window window)
    {
    }
}
