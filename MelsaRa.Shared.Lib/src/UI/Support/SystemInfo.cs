using System;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace MelsaRa.Shared.Lib.UI.Support;

/// <summary>
/// Windows version as the system reports it (RtlGetVersion is not subject to the compatibility
/// shims of Environment.OSVersion) and the details kept under Windows NT\CurrentVersion.
/// </summary>
public static class SystemInfo
{
    // First build of each Windows 10/11 and Server codename; builds in between keep the one before.
    private static readonly (int Build, string Name)[] Codenames =
    {
        (10240, "Threshold 1"), (10586, "Threshold 2"), (14393, "Redstone 1"), (15063, "Redstone 2"),
        (16299, "Redstone 3"), (17134, "Redstone 4"), (17763, "Redstone 5"), (18362, "19H1"),
        (18363, "Vanadium"), (19041, "Vibranium"), (20348, "Iron"), (22000, "Sun Valley"),
        (22621, "Sun Valley 2"), (22631, "Sun Valley 3"), (26100, "Germanium"),
    };

    private static NativeMethods.RTL_OSVERSIONINFOW Version
    {
        get
        {
            var info = new NativeMethods.RTL_OSVERSIONINFOW { dwOSVersionInfoSize = Marshal.SizeOf<NativeMethods.RTL_OSVERSIONINFOW>() };
            NativeMethods.RtlGetVersion(ref info);
            return info;
        }
    }

    public static int Major => Version.dwMajorVersion;
    public static int Minor => Version.dwMinorVersion;
    public static int Build => Version.dwBuildNumber;

    /// <summary>
    /// Update build revision, the number after the build: 3930 in 19045.3930.
    /// </summary>
    public static int UBR => CurrentVersionValue("UBR") is int ubr ? ubr : 0;

    /// <summary>
    /// Release as winver shows it: "22H2" (DisplayVersion) or, on systems before 20H2, "1909"
    /// (ReleaseId); empty before Windows 10.
    /// </summary>
    public static string ReleaseId => CurrentVersionValue("DisplayVersion") as string ?? CurrentVersionValue("ReleaseId") as string ?? string.Empty;

    /// <summary>
    /// Development name of the Windows 10/11 release, e.g. "Vibranium"; empty for older systems.
    /// </summary>
    public static string Codename
    {
        get
        {
            NativeMethods.RTL_OSVERSIONINFOW version = Version;
            return version.dwMajorVersion == 10 ? Codenames.LastOrDefault(c => c.Build <= version.dwBuildNumber).Name ?? string.Empty : string.Empty;
        }
    }

    /// <summary>
    /// Edition as the registry names it, e.g. "Windows 10 Pro" (Windows 11 too names itself
    /// Windows 10 there).
    /// </summary>
    public static string ProductName => CurrentVersionValue("ProductName") as string ?? string.Empty;

    public static bool IsWindows11 => Major == 10 && Build >= 22000;

    public static bool Is64BitOperatingSystem => Environment.Is64BitOperatingSystem;

    /// <summary>
    /// Architecture of the processor as Windows runs it, whatever the process is: X86 for an
    /// x86 processor, None for any other.
    /// </summary>
    public static ProcessorArchitecture GetProcessorArchitecture
    {
        get
        {
            NativeMethods.GetNativeSystemInfo(out NativeMethods.SYSTEM_INFO info);
            return info.wProcessorArchitecture == 0 ? ProcessorArchitecture.X86 : ProcessorArchitecture.None;
        }
    }

    private static object CurrentVersionValue(string name)
    {
        using (RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
        using (RegistryKey key = baseKey.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion"))
        {
            return key?.GetValue(name);
        }
    }
}
