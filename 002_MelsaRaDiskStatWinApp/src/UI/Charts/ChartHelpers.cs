using MelsaRa.DiskStat.WinApp.Main;
using OxyPlot;

namespace MelsaRa.DiskStat.WinApp.UI.Charts
{
    /// <summary>
    /// Colours of the charts in the light or dark theme (MainWindow.IsDarkMode); read while a chart
    /// model is built, so the charts rebuild on a theme switch.
    /// </summary>
    public static class ChartHelpers
    {
        private static OxyColor Themed(uint light, uint dark) => OxyColor.FromUInt32(MainWindow.IsDarkMode ? dark : light);

        public static OxyColor TextColor => Themed(0xFF202020, 0xFFE8E8E8);
        public static OxyColor LineColor => Themed(0xFF808080, 0xFFA0A0A0);

        /// <summary>
        /// Outlines of bars, in the colour of the window background.
        /// </summary>
        public static OxyColor GridColor => Themed(0xFFFFFFFF, 0xFF202020);
        public static OxyColor HorizontalLineColor => Themed(0xFFC0392B, 0xFFFF6F61);
        public static OxyColor UsedSpaceFillColor => Themed(0xFF3A7BD5, 0xFF5B9BE8);
        public static OxyColor ExtrapolatedFillColor => Themed(0x80F39C12, 0x90F5B041);
    }
}
