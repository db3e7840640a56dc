using Microsoft.Win32;

namespace MelsaRa.Shared.Lib.Base.Support;

public static class NetVersion
{
    /// <summary>
    /// Lowest "Release" value of each .NET Framework 4.x version.
    /// </summary>
    public enum ReleaseVersion
    {
        DotNet48orLater = 528040
    }

    /// <summary>
    /// True when the installed .NET Framework 4.x (registry NDP\v4\Full, value Release) is at least
    /// the given version.
    /// </summary>
    public static bool CheckDotNetVersion(ReleaseVersion version)
    {
        using (RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
        using (RegistryKey key = baseKey.OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full"))
        {
            return key?.GetValue("Release") is int release && release >= (int)version;
        }
    }
}
