using System.Globalization;
using System.Threading;

namespace MelsaRa.Shared.Lib.UI.Support;

public static class UICulture
{
    // Captured on first use, at start-up, so "" can return to the user's own cultures later.
    private static readonly CultureInfo SystemCulture = CultureInfo.CurrentCulture;
    private static readonly CultureInfo SystemUICulture = CultureInfo.CurrentUICulture;

    /// <summary>
    /// Sets culture and UI culture of the current thread and of threads started later, e.g.
    /// "de-DE"; an empty name goes back to the cultures of the user.
    /// </summary>
    public static void SetCurrentCulture(string cultureName)
    {
        bool system = string.IsNullOrEmpty(cultureName);
        CultureInfo culture = system ? SystemCulture : CultureInfo.GetCultureInfo(cultureName);
        CultureInfo uiCulture = system ? SystemUICulture : culture;

        Thread.CurrentThread.CurrentCulture = CultureInfo.DefaultThreadCurrentCulture = culture;
        Thread.CurrentThread.CurrentUICulture = CultureInfo.DefaultThreadCurrentUICulture = uiCulture;
    }
}
