/*
 * Draws a drive's used space over time as an area chart and projects its growth forward with a
 * dashed capacity marker and a caption. UpdateData reads the sample list from the DataContext,
 * sums each sample's category sizes, and scales all bytes by one power of 1024 so that every
 * series, line and axis share one unit. Extrapolate then fits the last 60 days, sampled day by day
 * through GetValueForDate, and returns a projected series plus text. The chart is rebuilt from
 * scratch whenever the data context, the Compact flag or the colour scheme changes.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using MelsaRa.DiskStat.LibEngine.Configuration;
using MelsaRa.DiskStat.WinApp.Logic.Extrapolation;
using MelsaRa.DiskStat.WinApp.Logic.Statistics;
using MelsaRa.DiskStat.WinApp.Main;
using MelsaRa.DiskStat.WinApp.Properties;
using MelsaRa.Shared.Lib.UI.Converter;
using OxyPlot;
using OxyPlot.Annotations;
using OxyPlot.Axes;
using OxyPlot.Series;
using HorizontalAlignment = OxyPlot.HorizontalAlignment;
using VerticalAlignment = OxyPlot.VerticalAlignment;

namespace MelsaRa.DiskStat.WinApp.UI.Charts
{
    public partial class UsedSpaceChartControl : UserControl
    {
        /// <summary>
        /// Registered with a change callback so that toggling Compact rebuilds the model, which
        /// switches the default font between 12 and 14.
        /// </summary>
        public static readonly DependencyProperty CompactProperty = DependencyProperty.Register(
            "Compact", typeof(bool), typeof(UsedSpaceChartControl),
            new FrameworkPropertyMetadata(false, OnCompactChanged));
        private static void OnCompactChanged(
            DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            (target as UsedSpaceChartControl)?.UpdateData();
        }

        /// <summary>
        /// Pairs the projected area series with the caption shown above it; Extrapolate returns
        /// null instead of an instance when there are no samples.
        /// </summary>
        private class ExtrapolationResult
        {
            public AreaSeries ExtrapolatedSeries { get; set; }
            public string AnnotationText { get; set; }
        }


        public bool Compact
        {
            get { return (bool)GetValue(CompactProperty); }
            set { SetValue(CompactProperty, value); }
        }
        public UsedSpaceChartControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Builds a new PlotModel on every call and replaces the old one, so no chart state carries
        /// over between calls; it returns early, leaving the previous model visible, when there is
        /// no file object or no sample list.
        /// </summary>
        public void UpdateData()
        {
            var fileObject = (DataContext as FileObject)?.GetVolumeOrSubRoot;
            if (fileObject == null)
            {
                return;
            }

            var usedSpaceStats = fileObject.UsedSpaceStats;
            if (usedSpaceStats == null)
            {
                return;
            }

            // An empty list still goes on to draw the axes and horizontal lines, with firstX and
            // lastX left at 0.
            ScanProgressControl.HasData = usedSpaceStats.Count > 0;
            ScanProgressControl.DataCount = usedSpaceStats.Count;

            var totalSize = fileObject.DriveTotalSize;
            var usedSpace = fileObject.DriveUsedSpace;

            // The key is used below as a power of 1024 and the text as the unit in the axis title,
            // so both must come from this one call.
            var scaleAndText = Converter.GetScaleAndText(totalSize, 0);

            // Convert all bytes values, to the scale that was determined above and 
            // save those values inside an array, so that they can be used for a linear regression later
            var scaleFactor = Math.Pow(1024, scaleAndText.Key);
            // Every Y value below is divided by this factor, so a zero factor stops the drawing
            // before any division happens.
            if (scaleFactor == 0)
            {
                return;
            }

            long size = 0;
            var dataValuesList = new List<double>();
            var dataValues = new List<DataPoint>();
            var plotModel = new PlotModel
            {
                Background = OxyColors.Transparent,
                TextColor = ChartHelpers.TextColor,
                PlotAreaBorderColor = ChartHelpers.LineColor,
                DefaultFont = "Segoe UI",
                DefaultFontSize = Compact ? 12 : 14,
            };
            double firstX = 0;
            double lastX = 0;
            double maxY = 0;
            foreach (var overallUsedSpaceStat in usedSpaceStats)
            {
                // A sample's total is the sum of SizeOnDisk over all its categories; the long sum
                // is divided as a double, so fractions are kept.
                size = 0;
                foreach (var stat in overallUsedSpaceStat.FileCategoryStatsList)
                {
                    size += stat.SizeOnDisk;
                }
                // The plain list keeps the same order and indices as usedSpaceStats, which
                // GetValueForDate relies on to look up a sample's value.
                dataValuesList.Add(size / scaleFactor);
                dataValues.Add(new DataPoint(DateTimeAxis.ToDouble(overallUsedSpaceStat.CreationDate), size / scaleFactor));
            }

            if(dataValues.Count > 0)
            {
                var series = new AreaSeries
                {
                    Color = ChartHelpers.UsedSpaceFillColor,
                    TextColor = ChartHelpers.TextColor
                };
                series.Points.AddRange(dataValues);
                plotModel.Series.Add(series);
                // The date of the first sample, the left edge of every horizontal line.
                firstX = dataValues[0].X;
                lastX = dataValues[dataValues.Count - 1].X;
            }

            // Placing the label at 1.0005 times the first date's axis value nudges it just right
            // of the line's left end.
            var pos = new DataPoint(firstX * 1.0005, totalSize / scaleFactor);

            // The limit passed is the drive's total size in scaled units, the level at which the
            // projection stops.
            ExtrapolationResult result = Extrapolate(usedSpaceStats, dataValuesList, totalSize / scaleFactor);
            if(result != null && result.ExtrapolatedSeries != null && result.ExtrapolatedSeries.Points.Count > 0)
            {
                plotModel.Series.Add(result.ExtrapolatedSeries);
                // With a projection, the horizontal lines extend to its last date, and maxY
                // becomes its last value: the first value at or above capacity, or the value on
                // the final projected day.
                lastX = result.ExtrapolatedSeries.Points[result.ExtrapolatedSeries.Points.Count - 1].X;
                maxY = result.ExtrapolatedSeries.Points[result.ExtrapolatedSeries.Points.Count - 1].Y;
            }

            if (totalSize > 0)
            {
                var line = new LineAnnotation
                {
                    Color = ChartHelpers.HorizontalLineColor,
                    LineStyle = LineStyle.Solid,
                    MinimumX = firstX,
                    MaximumX = lastX,
                    Y = totalSize / scaleFactor,
                    Type = LineAnnotationType.Horizontal,
                    Text = Properties.Resources.UsedSpaceChartControl_DriveTotalSize,
                    TextVerticalAlignment = OxyPlot.VerticalAlignment.Bottom,
                    TextHorizontalAlignment = OxyPlot.HorizontalAlignment.Left,
                    TextPosition = pos
                };
                plotModel.Annotations.Add(line);
            }

            if (usedSpace > 0)
            {
                // Anchored by its top edge, this label sits below the dashed line, while the
                // total-size label, anchored at the bottom, sits above its own line.
                var line = new LineAnnotation
                {
                    Color = ChartHelpers.HorizontalLineColor,
                    LineStyle = LineStyle.Dash,
                    MinimumX = firstX,
                    MaximumX = lastX,
                    Y = usedSpace / scaleFactor,
                    Type = LineAnnotationType.Horizontal,
                    Text = Properties.Resources.UsedSpaceChartControl_DriveUsedSize,
                    TextVerticalAlignment = OxyPlot.VerticalAlignment.Top,
                    TextHorizontalAlignment = OxyPlot.HorizontalAlignment.Left,
                    TextPosition = new DataPoint(firstX * 1.0005, usedSpace / scaleFactor)
                };
                plotModel.Annotations.Add(line);
            }

            if(maxY > 0)
            {
                // maxY stays 0 when there is no projection, including when the configured day
                // count is zero or less, so neither this marker nor the caption is drawn then.
                var line = new LineAnnotation
                {
                    Color = ChartHelpers.HorizontalLineColor,
                    LineStyle = LineStyle.Dash,
                    MinimumX = firstX,
                    MaximumX = lastX,
                    Y = maxY,
                    Type = LineAnnotationType.Horizontal,
                    TextVerticalAlignment = OxyPlot.VerticalAlignment.Bottom
                };
                plotModel.Annotations.Add(line);

                // Centred between the first and last dates and at half the vertical axis maximum,
                // which is 110% of the total size; with a scale key of 3, a 500 GiB total gives an
                // axis maximum of 550 and a caption height of 275.
                var text = new TextAnnotation
                {
                    Text = result?.AnnotationText,
                    TextColor = ChartHelpers.TextColor,
                    StrokeThickness = 0,
                    TextPosition = new DataPoint(firstX + (lastX - firstX)/2, (totalSize * 1.1) / scaleFactor / 2),
                    TextVerticalAlignment = OxyPlot.VerticalAlignment.Middle,
                    TextHorizontalAlignment = OxyPlot.HorizontalAlignment.Center,
                };
                plotModel.Annotations.Add(text);
            }

            // Create (left aligned) vertical axis
            var verticalAxis = new LinearAxis
            {
                Title = String.Format(Properties.Resources.UsedSpaceChartControl_YAxis, scaleAndText.Value),
                Position = AxisPosition.Left,
                MajorGridlineColor = ChartHelpers.LineColor,
                MinorTicklineColor = ChartHelpers.LineColor,
                TicklineColor = ChartHelpers.LineColor,
                TextColor = ChartHelpers.LineColor,
                AxislineColor = ChartHelpers.LineColor,
                MinimumPadding = 0,
                MaximumPadding = 0,
                Maximum = totalSize * 1.1 / scaleFactor
            };

            // Create (bottom aligned) horizontal (date) axis
            var horizontalAxis = new DateTimeAxis
            {
                Position = AxisPosition.Bottom,
                MajorGridlineColor = ChartHelpers.LineColor,
                MinorTicklineColor = ChartHelpers.LineColor,
                TicklineColor = ChartHelpers.LineColor,
                TextColor = ChartHelpers.LineColor,
                AxislineColor = ChartHelpers.LineColor,
                MinimumPadding = 0,
                MaximumPadding = 0
            };

            plotModel.Axes.Add(verticalAxis);
            plotModel.Axes.Add(horizontalAxis);

            // Removes every mouse and keyboard binding so the chart cannot be panned or zoomed
            // away from the fixed axis range.
            UsedSpaceChart.ActualController.UnbindAll();
            UsedSpaceChart.Model = plotModel;
        }

        /// <summary>
        /// Assumes the last entry in usedSpaceStats is the newest sample, since both the fitting
        /// window and the projection start from its date.
        /// </summary>
        private ExtrapolationResult Extrapolate(List<UsedSpaceStats> usedSpaceStats, List<double> values, double maxValue)
        {
            if (usedSpaceStats.Count == 0)
            {
                return null;
            }

            // Prepare data that is needed for the extrapolation algorithm
            var backtrackingDays = 60;
            // Holds interleaved (x, y) pairs: x is the day index 0 to 59 and y is the used space
            // on that day, so the array length is twice the window.
            var extrapolationData = new double[2 * backtrackingDays];
            var start = usedSpaceStats[usedSpaceStats.Count - 1].CreationDate;
            // Going back 59 days makes index 59 fall on the newest sample's date and time of day.
            var startBacktracking = start.AddDays(-(backtrackingDays - 1));
            for(var idx = 0; idx < backtrackingDays; ++idx)
            {
                extrapolationData[2 * idx] = idx;
                // Days without a sample take the value of the most recent earlier sample, giving a
                // step curve for the fit.
                extrapolationData[2 * idx + 1] = GetValueForDate(usedSpaceStats, values, startBacktracking.AddDays(idx));
            }

            start = usedSpaceStats[usedSpaceStats.Count - 1].CreationDate;
            var extraPolatedDays = AppConfig.UserSettings.MaxDaysToExtrapolateStorageUsage;

            // Extrapolate the needed amount of days
            var extrapolationResult = new List<DataPoint>();
            var capacityReached = false;
            string annotationText = null;

            for (var idx = 0; idx < extraPolatedDays; ++idx)
            {
                // x starts at 59, the newest sample's index in the window, so projection step 0
                // matches the date start and step idx lands idx days later.
                var yValue = Extrapolation.calculateLinearRegression(extrapolationData, extrapolationData[2 * (backtrackingDays - 1)] + idx);
                var xValue = start.AddDays(idx);
                extrapolationResult.Add(new DataPoint(DateTimeAxis.ToDouble(xValue), yValue));

                // Stops at the first day whose projected value reaches capacity, so that day is
                // the last point of the series and its date goes into the caption.
                if (yValue >= maxValue)
                {
                    annotationText = String.Format(Properties.Resources.UsedSpaceChartControl_CapacityReached_Text, xValue.ToString("D"));
                    capacityReached = true;
                    break;
                }
            }

            if (!capacityReached)
            {
                // Counted, as the projected series is, from the newest sample.
                var maxExtrapolatedDate = start.AddDays(extraPolatedDays);
                annotationText = String.Format(Properties.Resources.UsedSpaceChartControl_CapacityLimitInTheFuture_Text, extraPolatedDays,
                    start.ToString("D"), maxExtrapolatedDate.ToString("D"));
            }

            var result = new AreaSeries
            {
                Color = ChartHelpers.ExtrapolatedFillColor,
                TextColor = ChartHelpers.TextColor
            };
            result.Points.AddRange(extrapolationResult);

            // The series may be empty when the configured day count is zero or less; UpdateData
            // ignores an empty series.
            return new ExtrapolationResult
            {
                ExtrapolatedSeries = result,
                AnnotationText = annotationText
            };
        }

        /// <summary>
        /// Scans from the newest sample backwards and returns the value of the first sample dated
        /// at or before the given date. With samples on days 0, 10 and 20, day 15 gives the day-10
        /// value and day 5 gives the day-0 value.
        /// </summary>
        private double GetValueForDate(List<UsedSpaceStats> usedSpaceStats, List<double> values, DateTime date)
        {
            for (var idx = usedSpaceStats.Count - 1; idx > 0; --idx)
            {
                if ((date - usedSpaceStats[idx].CreationDate).TotalDays >= 0.0)
                {
                    return values[idx];
                }
            }
            // The loop never tests index 0, so any date before the second sample, including dates
            // before the first, falls back to the oldest value.
            return values[0];
        }

        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            UpdateData();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Registers UpdateData with MainWindow so that, whenever that callback runs, the chart
            // is rebuilt and the ChartHelpers colours are read again.
            MainWindow.AddToggleResourceShemeCallback(() => UpdateData());
        }
    }
}
