/*
 * Builds an OxyPlot horizontal bar chart of disk usage per file category for the FileObject in
 * DataContext, and shows it in CategoryChart. UpdateData rebuilds the whole PlotModel each time it
 * runs. It runs when the DataContext changes, when Compact changes, and through a callback
 * registered with MainWindow on load. It first passes the data state to ScanProgressControl, then
 * hides the chart if there are no stats. Otherwise it picks one size scale from the largest
 * category, adds one bar per category that has a colour, and adds a matching category axis label
 * for each bar.
 */
#nullable enable
#pragma warning disable CS1591

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using MelsaRa.DiskStat.WinApp.Main;
using MelsaRa.Shared.Lib.UI.Converter;

namespace MelsaRa.DiskStat.WinApp.UI.Charts
{
    public partial class CategoryBarChartControl : UserControl
    {
        /// <summary>
        /// Default false; a change triggers OnCompactChanged, which rebuilds the chart with the
        /// smaller font.
        /// </summary>
        public static readonly DependencyProperty CompactProperty = DependencyProperty.Register(nameof(Compact),
                                                                                                typeof(bool),
                                                                                                typeof(CategoryBarChartControl),
                                                                                                new FrameworkPropertyMetadata { DefaultValue = false, PropertyChangedCallback = OnCompactChanged });

        private static void OnCompactChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            (target as CategoryBarChartControl)?.UpdateData();
        }

        public bool Compact
        {
            get { return (bool)GetValue(CompactProperty); }
            set { SetValue(CompactProperty, value); }
        }

        public CategoryBarChartControl()
        {
            InitializeComponent();
        }

        public void UpdateData()
        {
            // Any other DataContext, including null, leaves the chart and progress control exactly
            // as they were.
            if (!(DataContext is FileObject))
                return;

            var stats = ((FileObject)DataContext).FileCategoryStats;
            // The progress control is updated before the empty check, so it still sees a count of
            // 0 when there are no stats.
            ScanProgressControl.HasData = ((FileObject)DataContext).HasFolderAnalysisData;
            ScanProgressControl.DataCount = stats?.Count ?? 0;
            if (stats == null || stats.Count == 0)
            {
                CategoryChart.Visibility = Visibility.Hidden;
                return;
            }

            CategoryChart.Visibility = Visibility.Visible;

            // Find scale
            var maxSize = stats.Max(p => p.SizeOnDisk);
            // Key is used as a power of 1024 to divide every size, and Value is the unit text used
            // in labels and the axis title; for example, a Key of 2 gives a scale of 1048576, so
            // 3145728 bytes plots as 3.00.
            var scaleord = Converter.GetScaleAndText(maxSize);
            var scale = Math.Pow(1024, scaleord.Key);
            var categoryNames = new List<string>();

            // Create plotmodel
            var plotModel = new OxyPlot.PlotModel
            {
                Background = OxyPlot.OxyColors.Transparent,
                TextColor = ChartHelpers.TextColor,
                PlotAreaBorderColor = ChartHelpers.LineColor,
                DefaultFont = "Segoe UI",
                DefaultFontSize = Compact ? 12 : 14,
            };
            var bars = new OxyPlot.Series.BarSeries
            {
                StrokeColor = ChartHelpers.GridColor,
                StrokeThickness = 1,
                LabelFormatString = "{0:0.00} " + scaleord.Value,
                LabelPlacement = OxyPlot.Series.LabelPlacement.Outside,
                TextColor = ChartHelpers.TextColor,
                Selectable = false
            };

            // Create bar series - On top push higher categories
            foreach (var stat in stats.OrderBy(p => p.SizeOnDisk))
            {
                // Categories with no value get neither a bar nor a label.
                if (stat.Category == null)
                {
                    continue;
                }
                var clr = CategoryConverter.CategoryColor(stat.Category);
                // A category with no colour is skipped here and in the second loop alike.
                if (clr == null)
                    continue;
                // Cloud entries are drawn at alpha 128 against 255 for the rest, so they appear
                // half transparent in the category colour.
                var barItem = new OxyPlot.Series.BarItem()
                {
                    Value = stat.SizeOnDisk / scale,
                    Color = OxyPlot.OxyColor.FromArgb(stat.IsCloud ? (byte)128 : (byte)255, clr.Value.R, clr.Value.G, clr.Value.B),
                };
                bars.Items.Add(barItem);
            }

            // Round axis
            maxSize = (long)Math.Ceiling(maxSize * 1.25 / scale); // Spacing for title

            // Add Bar series:
            plotModel.Series.Add(bars);


            // Collect categories - On top push higher categories
            foreach (var stat in stats.OrderBy(p => p.SizeOnDisk))
            {
                // This filter and the ascending OrderBy must match the bar loop exactly, because
                // the category axis pairs labels with bars by position; OrderBy is stable, so
                // equal sizes keep the same order in both loops.
                if (stat.Category == null || CategoryConverter.CategoryColor(stat.Category) == null)
                {
                    continue;
                }
                categoryNames.Add(CategoryConverter.CategoryText(stat.Category, stat.IsCloud));
            }

            // And axis
            var categoryAxis = new OxyPlot.Axes.CategoryAxis
            {
                Position = OxyPlot.Axes.AxisPosition.Left,
                MajorGridlineThickness = 0,
                MajorGridlineColor = ChartHelpers.LineColor,
                MinorTicklineColor = ChartHelpers.LineColor,
                TicklineColor = ChartHelpers.LineColor,
                TextColor = ChartHelpers.LineColor,
                AxislineColor = ChartHelpers.LineColor,
                ItemsSource = categoryNames
            };

            // The Maximum reuses maxSize after it was rescaled into chart units and raised by 25%,
            // giving headroom above the longest bar and its outside label; for example, a largest
            // size of 3 units becomes ceil(3.75) = 4.
            var xValueAxis = new OxyPlot.Axes.LinearAxis
            {
                Position = OxyPlot.Axes.AxisPosition.Bottom,
                MajorGridlineColor = ChartHelpers.LineColor,
                MinorTicklineColor = ChartHelpers.LineColor,
                TicklineColor = ChartHelpers.LineColor,
                TextColor = ChartHelpers.LineColor,
                AxislineColor = ChartHelpers.LineColor,
                MinimumPadding = 0,
                Maximum = maxSize
            };

            // The text is centred at half the axis maximum, using integer division (4 / 2 = 2), at
            // the bottom of the category axis, and names the unit chosen above.
            var scaleAnnotation = new OxyPlot.Annotations.TextAnnotation
            {
                Text = string.Format(Properties.Resources.CategoryBarChartControl_YAxis, scaleord.Value),
                TextHorizontalAlignment = OxyPlot.HorizontalAlignment.Center,
                TextVerticalAlignment = OxyPlot.VerticalAlignment.Top,
                TextPosition = new OxyPlot.DataPoint(maxSize / 2, 0),
                StrokeThickness = 0, // No border
            };

            plotModel.Axes.Add(categoryAxis);
            plotModel.Axes.Add(xValueAxis);

            plotModel.Annotations.Add(scaleAnnotation);


            // Display it 
            CategoryChart.ActualController.UnbindAll();
            // UnbindAll clears the controller's default mouse and keyboard bindings before the
            // model is shown, so the user cannot pan or zoom the chart.
            CategoryChart.Model = plotModel;
        }

        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            UpdateData();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The rebuild re-reads the ChartHelpers colours, so a scheme toggle redraws the chart
            // in the colours current at that moment.
            MainWindow.AddToggleResourceShemeCallback(() => UpdateData());
        }
    }
}
