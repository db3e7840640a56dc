/*
 * Shows a tree map for the FileObject in DataContext by handing that object to TreeMapNodeControl
 * and asking it to redraw. The redraw runs on DataContext change and through a MainWindow callback
 * registered on load.
 */
#nullable enable
#pragma warning disable CS1591

using System.Windows;
using System.Windows.Controls;

using MelsaRa.DiskStat.WinApp.Main;

namespace MelsaRa.DiskStat.WinApp.UI.Charts
{
    public partial class TreeMapChartControl : UserControl
    {
        public FileObject? SelectedItem { get; set; }

        public TreeMapChartControl()
        {
            InitializeComponent();
        }

        public void UpdateData()
        {
            if (!(DataContext is FileObject))
                return;

            var file = DataContext as FileObject;
            // Progress state is set even when no tree map is drawn.
            ScanProgressControl.HasData = file?.HasTreeMap == true;
            ScanProgressControl.DataCount = file?.ChildrenCount ?? 0;
            // The IsTreeMapProcessing flag is held for the whole Update call, so any UpdateData
            // that reaches this point meanwhile for the same file skips the redraw.
            if (file != null && file.HasTreeMap && !file.IsTreeMapProcessing)
            {
                file.IsTreeMapProcessing = true;

                // Set here, as this runs from the DataContextChanged of this control before the
                // node inherits the new folder.
                TreeMapNodeControl.DataContext = file;
                TreeMapNodeControl.Update();

                file.IsTreeMapProcessing = false;
            }
        }

        #region Event Handling

        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            UpdateData();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            MainWindow.AddToggleResourceShemeCallback(() => UpdateData());
        }

        #endregion
    }
}
