/*
 * Lists the duplicates of the FileObject in DataContext in a sortable grid and shows the clicked
 * row in an embedded DuplicatesControl. UpdateDataContext sets progress, data presence and count
 * on ScanProgressControl from AnalyzeDuplicates and Duplicates. It binds the list only once folder
 * analysis data exists. A left click hands the row's data to DuplicatesControl before the base
 * click handling runs, and a right click opens the duplicates context menu through the main
 * window.
 */
using MelsaRa.DiskStat.WinApp.Logic;
using MelsaRa.DiskStat.WinApp.Main;
using MelsaRa.DiskStat.WinApp.UI.Controls;
using System.Collections;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MelsaRa.DiskStat.WinApp.UI.MainControls
{
    /// <summary>
    /// Interaktionslogik für DuplicatesListControl.xaml
    /// </summary>
    public partial class DuplicatesListControl : BaseFilesControl
    {
        protected override IEnumerable GetFileObjectCollection(IEnumerable fileObjectCollection)
        {
            return fileObjectCollection;
        }

        public DuplicatesListControl()
        {
            InitializeComponent();

            SortKeepingDataGrid = DataGrid;
        }

        public void DataGridRow_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            MainWindow.ThisMainWindow?.DiskStatContent.DataGridRow_MouseRightButtonUp(this.SortKeepingDataGrid, MelsaRa.DiskStat.WinApp.Main.Content.ContextMenuType.DataGridRow_Duplicates, sender, e);
        }

        public override void UpdateDataContext()
        {
            if (DataContext == null || !(DataContext is FileObject))
            {
                return;
            }

            var fileObject = (FileObject)DataContext;
            ScanProgressControl.IsProcessing = fileObject.AnalyzeDuplicates;
            // A null Duplicates list counts as no data yet, and the count then falls back to 0.
            ScanProgressControl.HasData = fileObject.Duplicates != null;
            ScanProgressControl.DataCount = fileObject.Duplicates?.Count ?? 0;
            if (fileObject.HasFolderAnalysisData)
            {
                SetItemSource(fileObject.Duplicates, 3, ListSortDirection.Descending, -1, ListSortDirection.Ascending);
            }
        }

        private void DataGridRow_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            DuplicatesControl.DataContext = (sender as DataGridRow)?.DataContext;

            base.BaseFilesControl_MouseLeftButtonUp(sender, e);
        }
    }
}
