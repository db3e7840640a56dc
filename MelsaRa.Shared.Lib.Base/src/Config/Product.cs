using System;
using System.Reflection;

namespace MelsaRa.Shared.Lib.Base.Config
{
    /// <summary>
    /// Data of the running program, read from the entry assembly's attributes (this library's
    /// own when there is no entry assembly).
    /// </summary>
    public static class Product
    {
        internal static Assembly Assembly => Assembly.GetEntryAssembly() ?? typeof(Product).Assembly;

        /// <summary>
        /// The assembly's product name, as shown to the user.
        /// </summary>
        public static string ProductName => Assembly.GetCustomAttribute<AssemblyProductAttribute>()?.Product ?? string.Empty;

        /// <summary>
        /// Same as ProductName; used where the name becomes part of a path.
        /// </summary>
        public static string Name => ProductName;

        public static Version Version => Assembly.GetName().Version;

        /// <summary>
        /// All four parts, e.g. "1.2.3.4".
        /// </summary>
        public static string VersionString => Version.ToString();

        /// <summary>
        /// Without the revision, e.g. "1.2.3".
        /// </summary>
        public static string VersionWithoutRevision => Version.ToString(3);

        /// <summary>
        /// The informational version, which may carry a suffix such as a source revision; else
        /// VersionString.
        /// </summary>
        public static string VersionStringComplete => Assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion ?? VersionString;

        /// <summary>
        /// Web address for a link number of the product's site, e.g. 91538 gives
        /// "https://diskstat.example/?id=91538".
        /// </summary>
        public static string GetURI(int id) => $"https://diskstat.example/?id={id}";
    }

    public static class Company
    {
        /// <summary>
        /// The entry assembly's company name.
        /// </summary>
        public static string CompanyName => Product.Assembly.GetCustomAttribute<AssemblyCompanyAttribute>()?.Company ?? string.Empty;
    }
}
