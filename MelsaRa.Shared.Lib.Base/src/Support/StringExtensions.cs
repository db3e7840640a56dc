using System;

namespace MelsaRa.Shared.Lib.Base.Support
{
    public static class StringExtensions
    {
        /// <summary>
        /// Whole-text wildcard match ignoring case, as Windows compares paths: '*' stands for any
        /// run of characters, separators included, and '?' for exactly one. "C:\Windows\x.dll"
        /// matches "?:\windows\*".
        /// </summary>
        public static bool IsMatch(this string text, string pattern)
        {
            int t = 0, p = 0, starP = -1, starT = 0;
            while (t < text.Length)
            {
                if (p < pattern.Length && pattern[p] == '*')
                {
                    // Remember the star and first let it match nothing.
                    starP = p++;
                    starT = t;
                }
                else if (p < pattern.Length && (pattern[p] == '?' || char.ToUpperInvariant(pattern[p]) == char.ToUpperInvariant(text[t])))
                {
                    t++;
                    p++;
                }
                else if (starP >= 0)
                {
                    // Let the last star take one more character and retry from there.
                    p = starP + 1;
                    t = ++starT;
                }
                else
                {
                    return false;
                }
            }
            while (p < pattern.Length && pattern[p] == '*') p++;
            return p == pattern.Length;
        }

        /// <summary>
        /// True when the text matches the wildcard pattern or contains it as plain text, ignoring
        /// case: "report.txt" is found by "*.txt" and by "port".
        /// </summary>
        public static bool IsMatchOrContains(this string text, string pattern)
            => text.IsMatch(pattern) || text.IndexOf(pattern, StringComparison.OrdinalIgnoreCase) >= 0;
    }
}
