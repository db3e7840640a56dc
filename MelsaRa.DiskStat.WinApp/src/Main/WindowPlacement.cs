using System;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;

namespace MelsaRa.DiskStat.WinApp.Main
{
    /// <summary>
    /// Saves the window placement as a comma-separated list of numbers (show state, minimized and
    /// maximized positions, normal bounds) and restores it.
    /// </summary>
    public static class WindowPlacement
    {
        private const int SW_SHOWNORMAL = 1;
        private const int SW_SHOWMINIMIZED = 2;

        [StructLayout(LayoutKind.Sequential)]
        private struct WINDOWPLACEMENT
        {
            public int length;
            public int flags;
            public int showCmd;
            public int minX, minY;
            public int maxX, maxY;
            public int left, top, right, bottom;
        }

        [DllImport("user32.dll")]
        private static extern bool GetWindowPlacement(IntPtr hWnd, ref WINDOWPLACEMENT lpwndpl);

        [DllImport("user32.dll")]
        private static extern bool SetWindowPlacement(IntPtr hWnd, ref WINDOWPLACEMENT lpwndpl);

        /// <summary>
        /// Null when the placement cannot be read, for example before the window has a handle.
        /// </summary>
        public static string GetPlacementList(IntPtr windowHandle)
        {
            var wp = new WINDOWPLACEMENT { length = Marshal.SizeOf(typeof(WINDOWPLACEMENT)) };
            if (!GetWindowPlacement(windowHandle, ref wp))
            {
                return null;
            }

            return string.Join(",", new[] { wp.showCmd, wp.minX, wp.minY, wp.maxX, wp.maxY, wp.left, wp.top, wp.right, wp.bottom }.Select(p => p.ToString(CultureInfo.InvariantCulture)));
        }

        /// <summary>
        /// The list is the one GetPlacementList wrote. A window saved minimized comes back normal
        /// unless minimizeWindow asks for it minimized.
        /// </summary>
        public static void SetPlacementList(IntPtr windowHandle, string placementList, bool minimizeWindow)
        {
            var values = placementList.Split(',');
            var numbers = new int[9];
            for (int i = 0; i < numbers.Length; i++)
            {
                numbers[i] = int.Parse(values[i], NumberStyles.Integer, CultureInfo.InvariantCulture);
            }

            var wp = new WINDOWPLACEMENT
            {
                length = Marshal.SizeOf(typeof(WINDOWPLACEMENT)),
                showCmd = minimizeWindow ? SW_SHOWMINIMIZED : numbers[0] == SW_SHOWMINIMIZED ? SW_SHOWNORMAL : numbers[0],
                minX = numbers[1], minY = numbers[2],
                maxX = numbers[3], maxY = numbers[4],
                left = numbers[5], top = numbers[6], right = numbers[7], bottom = numbers[8]
            };
            SetWindowPlacement(windowHandle, ref wp);
        }
    }
}
