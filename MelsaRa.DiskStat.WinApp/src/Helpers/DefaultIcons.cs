/*
 * Fetches Windows shell stock icons through SHGetStockIconInfo and hands them out as managed
 * System.Drawing icons. Both public getters go through one helper. It sizes and fills the native
 * info struct, clones the returned handle into a managed icon, and then destroys the native
 * handle, so the caller owns the returned copy and must dispose it.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using Drawing = System.Drawing;

namespace MelsaRa.DiskStat.WinApp.Helpers
{
	public static class DefaultIcons
	{
		public enum SHSTOCKICONID : uint
		{
			SIID_DOCASSOC = 1,
			SIID_FOLDER = 3,
			SIID_DRIVEFIXED = 8
		}

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		public struct SHSTOCKICONINFO
		{
			public uint cbSize;
			public IntPtr hIcon;
			public int iSysIconIndex;
			public int iIcon;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
			public string szPath;
		}

		private const UInt32 SHGSI_ICON = 0x000000100;
		private const UInt32 SHGSI_LARGEICON = 0x000000000;
		private const UInt32 SHGSI_SMALLICON = 0x000000001;

		[DllImport("shell32.dll", SetLastError = false)]
		public static extern int SHGetStockIconInfo(UInt32 siid, UInt32 uFlags, ref SHSTOCKICONINFO psii);

		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		public static extern bool DestroyIcon(IntPtr handle);

		public static Drawing.Icon GetStockIconSmall(UInt32 type)
		{
			return GetStockIcon(type, SHGSI_ICON | SHGSI_SMALLICON);
		}
		public static Drawing.Icon GetStockIconLarge(UInt32 type)
		{
			return GetStockIcon(type, SHGSI_ICON);
		}

		private static Drawing.Icon GetStockIcon(UInt32 type, UInt32 size)
		{
			var info = new SHSTOCKICONINFO();
			// SHGetStockIconInfo expects cbSize to hold the marshalled struct size, including the
			// inline 260-character path buffer, before it fills in the other fields.
			info.cbSize = (UInt32)Marshal.SizeOf(info);

			SHGetStockIconInfo(type, (SHGSI_ICON | size), ref info);

			Drawing.Icon icon = (Drawing.Icon)Drawing.Icon.FromHandle(info.hIcon).Clone(); // Get a copy that doesn't use the original handle

			DestroyIcon(info.hIcon); // Clean up native icon to prevent resource leak

			return icon;
		}
	}
}
