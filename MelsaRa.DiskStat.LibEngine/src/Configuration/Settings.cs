/*
 * Root object that AppConfig serializes to and from the XML config file. The initializers supply
 * default sub-objects, which stay in place when the file lacks an element. License has no
 * initializer and stays null then.
 */
using MelsaRa.DiskStat.LibEngine.DataStructures;

using System;

namespace MelsaRa.DiskStat.LibEngine.Configuration
{
    [Serializable]
    public class Settings
    {
        public UserSettings UserSettings { get; set; } = new UserSettings();
        public AnalysisFiles AnalysisFiles { get; set; } = new AnalysisFiles();
        public string? WindowPosition { get; set; }
        public bool ChangeIntoCreatedFolder { get; set; }
        public FilterList FilterList { get; set; } = new FilterList();
        public string License { get; set; }
        public bool EULAWasAcceptedByUser { get; set; }
        public UpdateCheck UpdateCheck { get; set; } = new UpdateCheck();
        
    }
}
