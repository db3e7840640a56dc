using System;

namespace MelsaRa.DiskStat.LibEngine.Configuration
{
    /// <summary>
    /// On deserialization, any element missing from the XML keeps the initializer value shown here.
    /// </summary>
    [Serializable]
    public class TreeMapSettings
    {
        // Maximum number of displayed levels 
        public long MaxDepth { get; set; } = 3;

        // Minimum size to Show rectangle with Names and Size
        public long MinSizeForShowingWidth { get; set; } = 34;

        public long MinSizeForShowingHeight { get; set; } = 34;

        // Folders smaller that this percentage of another will be ignored
        public double IgnoreBelowPercentage { get; set; } = 0.05;

        // A folder smaller that this percentage will 
        // cause all smaller folders to be summarized in a single container
        public double SummarizedContainerAbovePercentage { get; set; } = 0.01;
    }
}
