using System;
using System.Collections.Generic;
using System.Globalization;

namespace MelsaRa.Shared.Lib.UI.Converter;

/// <summary>
/// Byte sizes in binary units (1 KB = 1024 bytes) and numbers, in the current culture.
/// </summary>
public static class Converter
{
    private static readonly string[] Units = { "Bytes", "KB", "MB", "GB", "TB", "PB", "EB" };

    /// <summary>
    /// The largest unit in which the size is still 1 or more, but not below minScale: key is the
    /// power of 1024, value the unit text. 1536 gives (1, "KB"); 0 gives (0, "Bytes").
    /// </summary>
    public static KeyValuePair<int, string> GetScaleAndText(double bytes, int minScale = 0)
    {
        int scale = 0;
        for (double value = Math.Abs(bytes); value >= 1024 && scale < Units.Length - 1; value /= 1024)
        {
            scale++;
        }

        scale = Math.Min(Math.Max(scale, minScale), Units.Length - 1);
        return new KeyValuePair<int, string>(scale, Units[scale]);
    }

    /// <summary>
    /// Size in its unit with the given number of decimals: 1536 gives "1.50 KB", 500 gives
    /// "500 Bytes". trimZeros drops zeros at the end of the decimals: "1 MB", "1.5 MB".
    /// </summary>
    public static string ConvertBytes(double bytes, int decimals = 2, bool trimZeros = false)
    {
        KeyValuePair<int, string> scale = GetScaleAndText(bytes);
        string format = scale.Key == 0 ? "N0" : trimZeros ? "#,0." + new string('#', decimals) : "N" + decimals;
        return (bytes / Math.Pow(1024, scale.Key)).ToString(format, CultureInfo.CurrentCulture) + " " + scale.Value;
    }

    /// <summary>
    /// Number with group separators: 1234567 gives "1,234,567".
    /// </summary>
    public static string PrettyNumberConverter(long number)
    {
        return number.ToString("N0", CultureInfo.CurrentCulture);
    }
}
