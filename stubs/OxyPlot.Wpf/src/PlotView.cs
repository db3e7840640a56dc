// Stand-in for OxyPlot's WPF PlotView (OxyPlot.Wpf is not served): holds the plot model and controller and draws the model as a PNG exported by OxyPlot.SkiaSharp at the control's size.
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using OxyPlot.SkiaSharp;

[assembly: XmlnsDefinition("http://oxyplot.org/wpf", "OxyPlot.Wpf")]

namespace OxyPlot.Wpf
{
    public class PlotView : Control
    {
        public static readonly DependencyProperty ModelProperty =
            DependencyProperty.Register(nameof(Model), typeof(PlotModel), typeof(PlotView), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        private IPlotController defaultController;

        public PlotModel Model
        {
            get => (PlotModel)GetValue(ModelProperty);
            set => SetValue(ModelProperty, value);
        }

        /// <summary>The controller that input would go through; created on first use.</summary>
        public IPlotController ActualController => defaultController ??= new PlotController();

        protected override void OnRender(DrawingContext drawingContext)
        {
            if (Model == null || ActualWidth < 1 || ActualHeight < 1)
                return;
            using (var stream = new MemoryStream())
            {
                PngExporter.Export(Model, stream, (int)ActualWidth, (int)ActualHeight);
                stream.Position = 0;
                var image = BitmapFrame.Create(stream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                drawingContext.DrawImage(image, new Rect(0, 0, ActualWidth, ActualHeight));
            }
        }
    }
}
