using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace MelsaRa.DiskStat.WinApp.Helpers
{
    /// <summary>
    /// Shell icons through SHGetFileInfo. The returned icon is a copy the caller owns; the shell's
    /// handle is destroyed right away.
    /// </summary>
    public static class IconReader
    {
        /// <summary>
        /// The value is the SHGFI size flag.
        /// </summary>
        public enum IconSize : uint
        {
            Small = 0x1
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct SHFILEINFO
        {
            public IntPtr hIcon;
            public int iIcon;
            public uint dwAttributes;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szDisplayName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
            public string szTypeName;
        }

        private const uint SHGFI_ICON = 0x100;
        private const uint SHGFI_USEFILEATTRIBUTES = 0x10;
        private const uint SHGFI_TYPENAME = 0x400;
        private const uint SHGFI_LINKOVERLAY = 0x8000;
        private const uint FILE_ATTRIBUTE_NORMAL = 0x80;
        private const uint SIID_DESKTOPPC = 94;

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, uint cbFileInfo, uint uFlags);

        /// <summary>
        /// The icon registered for the file's extension; the file itself is not read, so paths of
        /// loaded analyses get an icon too.
        /// </summary>
        public static Icon GetFileIcon(string name, IconSize size, bool linkOverlay)
        {
            return GetIcon(name, SHGFI_USEFILEATTRIBUTES, size, linkOverlay);
        }

        /// <summary>
        /// The folder's own icon (drives and special folders have theirs); null when the folder
        /// cannot be reached.
        /// </summary>
        public static Icon GetFolderIcon(string name, IconSize size, bool linkOverlay)
        {
            return GetIcon(name, 0, size, linkOverlay);
        }

        /// <summary>
        /// The type name the shell registers for the extension (no file is read); the extension
        /// when there is none.
        /// </summary>
        public static string GetTypeName(string extension)
        {
            var info = new SHFILEINFO();
            SHGetFileInfo("file" + extension, FILE_ATTRIBUTE_NORMAL, ref info, (uint)Marshal.SizeOf(info), SHGFI_TYPENAME | SHGFI_USEFILEATTRIBUTES);
            return string.IsNullOrEmpty(info.szTypeName) ? extension : info.szTypeName;
        }

        public static Icon GetComputerIcon()
        {
            return DefaultIcons.GetStockIconSmall(SIID_DESKTOPPC);
        }

        private static Icon GetIcon(string path, uint flags, IconSize size, bool linkOverlay)
        {
            flags |= SHGFI_ICON | (uint)size | (linkOverlay ? SHGFI_LINKOVERLAY : 0);

            var info = new SHFILEINFO();
            if (SHGetFileInfo(path, FILE_ATTRIBUTE_NORMAL, ref info, (uint)Marshal.SizeOf(info), flags) == IntPtr.Zero || info.hIcon == IntPtr.Zero)
                return null;

            var icon = (Icon)Icon.FromHandle(info.hIcon).Clone();
            DefaultIcons.DestroyIcon(info.hIcon);
            return icon;
        }
    }
}
