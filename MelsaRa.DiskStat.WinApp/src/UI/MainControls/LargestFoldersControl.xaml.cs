/*
 * Shows a folder's largest-folders statistics in a sortable data grid that only lists rows flagged
 * for the current folder. A FileObject DataContext provides LargestFolderStats, which
 * UpdateDataContext reports to the progress control and passes to SetItemSource. When Compact is
 * true, GetFileObjectCollection keeps the ten folders with the most disk use, not counting their
 * subfolders, and UpdateCompact collapses all columns except 0 and 2.
 */
using MelsaRa.DiskStat.WinApp.Logic;
using MelsaRa.DiskStat.WinApp.Main;
using MelsaRa.DiskStat.WinApp.UI.Controls;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace MelsaRa.DiskStat.WinApp.UI.MainControls
{
    public partial class LargestFoldersControl : BaseFilesControl
    {
        /// <summary>
        /// Defaults to false; every change is routed through OnCompactChanged to UpdateCompact.
        /// </summary>
        public static readonly DependencyProperty CompactProperty = DependencyProperty.Register("Compact", typeof(bool), typeof(LargestFoldersControl), new FrameworkPropertyMetadata(false, OnCompactChanged));

        public bool Compact { get { return (bool) GetValue(CompactProperty); } set { SetValue(CompactProperty, value); } }

        private static void OnCompactChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            ((LargestFoldersControl)target)?.UpdateCompact();
        }

        protected override System.Collections.IEnumerable GetFileObjectCollection(System.Collections.IEnumerable fileObjectCollection)
        {
            if (Compact == false)
            {
                return fileObjectCollection;
            }

            // The size used here leaves out subfolders, so a parent folder holding only subfolders
            // ranks low. Example: from 30 folders, the 10 with the largest
            // FolderSizeOnDiskWithoutSubfolders are kept in descending order, and equal sizes keep
            // their input order. The cast throws unless a FileObjectCollection is passed in.
            return new FileObjectCollection(((FileObjectCollection)fileObjectCollection).OrderByDescending(p => p.FolderSizeOnDiskWithoutSubfolders).Take(10));
        }

        public LargestFoldersControl()
        {
            InitializeComponent();

            this.SortKeepingDataGrid = this.DataGrid;
            // Only rows whose FileObject has CheckFilterCurrentFolderOnly set to true stay
            // visible.
            this.SortKeepingDataGrid.FilterItemCallback = this.FilterItem;  // The second 'FilterItem' does NOT call the property 'Controls.CurrentFolderFilterControl.FilterItem'.
            this.MarkAllCheckBox = this.DataGrid_MarkAllCheckBox;
        }

        private void DataGridRow_MouseRightButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            MainWindow.ThisMainWindow?.DiskStatContent.DataGridRow_MouseRightButtonUp(this.SortKeepingDataGrid, Main.Content.ContextMenuType.DataGridRow_FilteredFiles, sender, e);
        }

        protected void UpdateCompact()
        {
            // Does nothing when Compact is false or the grid has not been assigned yet.
            if (Compact && this.SortKeepingDataGrid != null)
            {
                this.SortKeepingDataGrid.Columns[0].Width = new DataGridLength(1, DataGridLengthUnitType.Star);

                // Hide columns.
                this.SortKeepingDataGrid.Columns[1].Visibility = Visibility.Collapsed;
                // Column 1 and every column from 3 onward are collapsed. With six columns, 0 and 2
                // remain and column 0 stretches to fill the row.
                for (int i = 3; i < this.SortKeepingDataGrid.Columns.Count; i++)
                {
                    this.SortKeepingDataGrid.Columns[i].Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// This is the DataContext changed function so that the ItemsSource can be set in XAML to "{Binding LargestFolderStats}".
        /// </summary>
        public override void UpdateDataContext()
        {
            if (this.DataContext == null || this.DataContext is FileObject == false)
            {
                return;
            }

            // HasData reflects whether folder analysis has run, while DataCount is the number of
            // collected folder entries.
            this.ScanProgressControl.HasData = ((FileObject)this.DataContext).HasFolderAnalysisData;
            this.ScanProgressControl.DataCount = ((FileObject)this.DataContext).LargestFolderStats.Count;

            // The primary sort is column 2 in descending order. Ties are broken by column 5 in
            // ascending order, unlike the files view, which uses column 3.
            this.SetItemSource(((FileObject)this.DataContext).LargestFolderStats,
                2, System.ComponentModel.ListSortDirection.Descending,
                5, System.ComponentModel.ListSortDirection.Ascending);

            // Runs after SetItemSource so the mark-all header reflects the newly bound items.
            this.UpdateMarkAllCheckBox();
        }

        public override void UpdateMarkAllCheckBox()
        {
            this.UpdateDataGridMarkAllHeaders();
        }

        protected bool FilterItem(object item)
        {
            FileObject fileObject = item as FileObject;
            // Items that are not a FileObject are always hidden.
            return fileObject != null && fileObject.CheckFilterCurrentFolderOnly;
        }
    }
}
