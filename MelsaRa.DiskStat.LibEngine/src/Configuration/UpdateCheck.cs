using System;
using System.Xml.Serialization;

namespace MelsaRa.DiskStat.LibEngine.Configuration
{
    /// <summary>
    /// Result of the online update check, kept in the config file (see AppConfig.DoCheckUpdate).
    /// </summary>
    [Serializable]
    public class UpdateCheck
    {
        public bool DoCheckOnline { get; set; } = true;
        public bool IsUpdateAvailable { get; set; }

        /// <summary>
        /// Program version recorded with a reported update; null until the first one.
        /// </summary>
        [XmlIgnore]
        public Version? VersionChecked { get; set; }

        /// <summary>
        /// VersionChecked as text in the config file, as XmlSerializer cannot write a Version;
        /// unreadable text gives null.
        /// </summary>
        [XmlElement(nameof(VersionChecked))]
        public string? VersionCheckedText
        {
            get => VersionChecked?.ToString();
            set => VersionChecked = Version.TryParse(value, out var version) ? version : null;
        }
    }
}
