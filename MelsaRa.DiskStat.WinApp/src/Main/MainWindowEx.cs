/*
 * Extension methods that save and restore a window's position as a string through the
 * WindowPlacement helper and the window's native handle; a null string restores nothing.
 */
using MelsaRa.Shared.Lib.UI.Support;
using System.Windows;
using System.Windows.Interop;

namespace MelsaRa.DiskStat.WinApp.Main
{
    public static class MainWindowEx
    {
        public static void SetPlacement(this Window window, string placementList, bool minimizeWindow)
        {
            if (placementList != null)
            {
                WindowPlacement.SetPlacementList(new WindowInteropHelper(window).Handle, placementList, minimizeWindow);
            }
        }

        public static string GetPlacement(this Window window)
        {
            return WindowPlacement.GetPlacementList(new WindowInteropHelper(window).Handle);
        }
    }
}
