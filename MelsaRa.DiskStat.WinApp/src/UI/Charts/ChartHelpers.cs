using OxyPlot;

namespace MelsaRa.DiskStat.WinApp.UI.Charts
{
    /// <summary>
    /// Colours of the charts, the light-window colours in either theme (the window stays light); read
    /// while a chart model is built.
    /// </summary>
    public static class ChartHelpers
    {
        public static OxyColor TextColor => OxyColor.FromUInt32(0xFF202020);
        public static OxyColor LineColor => OxyColor.FromUInt32(0xFF808080);

        /// <summary>
        /// Outlines of bars, in the colour of the window background.
        /// </summary>
        public static OxyColor GridColor => OxyColor.FromUInt32(0xFFFFFFFF);
        public static OxyColor HorizontalLineColor => OxyColor.FromUInt32(0xFFC0392B);
        public static OxyColor UsedSpaceFillColor => OxyColor.FromUInt32(0xFF3A7BD5);
        public static OxyColor ExtrapolatedFillColor => OxyColor.FromUInt32(0x80F39C12);
    }
}
