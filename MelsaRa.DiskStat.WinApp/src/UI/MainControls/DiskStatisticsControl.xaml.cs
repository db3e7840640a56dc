using MelsaRa.DiskStat.FileSystem;
using System.Windows;
using System.Windows.Controls;

namespace MelsaRa.DiskStat.WinApp.UI.MainControls
{
    /// <summary>
    /// Interaction logic for DiskStatisticsControl.xaml
    /// </summary>
    public partial class DiskStatisticsControl : UserControl
    {
        public DiskStatisticsControl()
        {
            InitializeComponent();
        }

        public void UpdateData()
        {
            // Only a FileObject context is shown; any other value, including null while the
            // control is being detached, leaves the lists and charts as they were instead of
            // clearing them.
            if (!(DataContext is FileObject))
            {
                return;
            }

            // Every child is refreshed from this call, so a caller changing the scanned object
            // only needs to reset DataContext.
            LargestFilesControl.UpdateDataContext();
            LargestFoldersControl.UpdateDataContext();
            // The end of a scan is raised on the scanned folder only, not on a folder below it.
            ScanProgressControl.GetBindingExpression(UI.Controls.ScanProgressControl.IsProcessingProperty)?.UpdateTarget();

            DiskStatFileCategoryStats.UpdateData();
            DiskStatUsedSpaceStats.UpdateData();
        }

        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Fires on each DataContext change.
            UpdateData();
        }

        public void UpdateMarkAllCheckBox()
        {
            LargestFilesControl.UpdateMarkAllCheckBox();
            LargestFoldersControl.UpdateMarkAllCheckBox();
        }
    }
}
