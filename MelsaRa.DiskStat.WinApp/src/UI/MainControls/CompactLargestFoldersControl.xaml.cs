/*
 * Shows the largest-folder statistics of the FileObject in DataContext in a sortable grid built on
 * BaseFilesControl. UpdateDataContext fills the scan-progress indicator and the grid from
 * LargestFolderStats, then refreshes the mark-all header. GetFileObjectCollection narrows a
 * collection to the ten entries with the largest size on disk without subfolders. Rows stay
 * visible only while CheckFilterCurrentFolderOnly is set, and right clicks go to the main window's
 * content with the filtered-files menu type.
 */
using MelsaRa.DiskStat.WinApp.Logic;
using MelsaRa.DiskStat.WinApp.Main;
using MelsaRa.DiskStat.WinApp.UI.Controls;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MelsaRa.DiskStat.WinApp.UI.MainControls
{
    /// <summary>
    /// Interaktionslogik für CompactLargestFoldersControl.xaml
    /// </summary>
    public partial class CompactLargestFoldersControl : BaseFilesControl
    {
        /// <summary>
        /// Entries are ordered largest first and cut to at most ten, so a folder with fewer entries
        /// returns them all. The argument is expected to be a FileObjectCollection.
        /// </summary>
        protected override IEnumerable GetFileObjectCollection(IEnumerable fileObjectCollection)
        {
            // Top 10 biggest Folders is currently harcoded / does not support vary amount to take.
            return new FileObjectCollection((fileObjectCollection as FileObjectCollection).OrderByDescending(p => p.FolderSizeOnDiskWithoutSubfolders).Take(10));
        }

        public CompactLargestFoldersControl()
        {
            InitializeComponent();

            // These are assigned right after InitializeComponent, because the named XAML elements
            // exist only from then on.
            SortKeepingDataGrid = DataGrid;
            SortKeepingDataGrid.FilterItemCallback = FilterItem;
            MarkAllCheckBox = DataGrid_MarkAllCheckBox;
        }

        private void DataGridRow_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            MainWindow.ThisMainWindow?.DiskStatContent.DataGridRow_MouseRightButtonUp(this.SortKeepingDataGrid, MelsaRa.DiskStat.WinApp.Main.Content.ContextMenuType.DataGridRow_FilteredFiles, sender, e);
        }

        public override void UpdateDataContext()
        {
            // Any other DataContext leaves the grid and indicator as they were.
            if (DataContext == null || !(DataContext is FileObject))
            {
                return;
            }

            var fileObject = (FileObject)DataContext;
            ScanProgressControl.HasData = fileObject.HasFolderAnalysisData;
            ScanProgressControl.DataCount = fileObject.LargestFolderStats.Count;
            // The two index/direction pairs go to SetItemSource as the primary sort (2 descending)
            // and the secondary sort (1 ascending).
            SetItemSource(fileObject.LargestFolderStats, 2, System.ComponentModel.ListSortDirection.Descending, 1, System.ComponentModel.ListSortDirection.Ascending);
            UpdateMarkAllCheckBox();
        }
        public override void UpdateMarkAllCheckBox()
        {
            UpdateDataGridMarkAllHeaders();
        }
        protected bool FilterItem(object item)
        {
            return item is FileObject fileObject && fileObject.CheckFilterCurrentFolderOnly;
        }
    }
}
