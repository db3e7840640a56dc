// Stand-in for OxyPlot's WPF PlotView (OxyPlot.Wpf is not served): holds the plot model and controller, renders nothing.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://oxyplot.org/wpf", "OxyPlot.Wpf")]

namespace OxyPlot.Wpf
{
    public class PlotView : Control
    {
        public static readonly DependencyProperty ModelProperty =
            DependencyProperty.Register(nameof(Model), typeof(PlotModel), typeof(PlotView), new PropertyMetadata(null));

        private IPlotController defaultController;

        public PlotModel Model
        {
            get => (PlotModel)GetValue(ModelProperty);
            set => SetValue(ModelProperty, value);
        }

        /// <summary>The controller that input would go through; created on first use.</summary>
        public IPlotController ActualController => defaultController ??= new PlotController();
    }
}
