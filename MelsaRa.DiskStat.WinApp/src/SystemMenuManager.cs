/*
 * Opens the native system menu of a WPF window at a given point and, when the user picks an entry,
 * posts that entry's command id back to the same window.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using MelsaRa.DiskStat.WinApp.Support;

namespace MelsaRa.DiskStat.WinApp
{
  public static class SystemMenuManager
  {
    public static void ShowMenu(Window targetWindow, Point menuLocation)
    {
      if (targetWindow == null)
        throw new ArgumentNullException("TargetWindow is null.");

      int menuX, menuY;
      // Convert.ToInt32 rounds, and it throws OverflowException for NaN or out-of-range values;
      // the menu then opens at 0,0.
      try
      {
        menuX = Convert.ToInt32(menuLocation.X);
        menuY = Convert.ToInt32(menuLocation.Y);
      }
      catch (OverflowException)
      {
        menuX = 0;
        menuY = 0;
      }

      var command = (uint)0x112;
      // track with the left button and return the selected command
      var commandFlags = (uint)0x0 | (uint)0x100;

      var handle = new WindowInteropHelper(targetWindow).Handle;

      // With these flags the call returns the chosen command id, or 0 when the menu is dismissed
      // or tracking fails.
      var result = NativeMethods.TrackPopupMenuEx(
          NativeMethods.GetSystemMenu(handle, false),
          commandFlags,
          menuX,
          menuY,
          handle,
          IntPtr.Zero);

      // No command selected.
      if (result == 0)
        return;

      // Send the selected system command to the window.
      NativeMethods.PostMessage(handle, command, new IntPtr(result), IntPtr.Zero);
    }
  }
}
