using System.Windows.Controls;

namespace MelsaRa.DiskStat.LibUI.UIElements.Controls;

/// <summary>
/// Interaction logic for WaitProgress.xaml
/// </summary>
public partial class WaitProgress : UserControl
{
    /// <summary>
    /// Dots pulse from a storyboard started on load; one cycle lasts 1.2 s.
    /// </summary>
    public WaitProgress()
    {
        InitializeComponent();
    }
}
