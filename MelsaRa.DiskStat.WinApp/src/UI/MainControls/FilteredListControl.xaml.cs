using MelsaRa.DiskStat.WinApp.Logic;
using MelsaRa.DiskStat.WinApp.Main;
using System.Windows.Controls;

namespace MelsaRa.DiskStat.WinApp.UI.MainControls
{
    public partial class FilteredListControl : BaseFilesControl
    {
        /// <summary>
        /// Returns the collection unchanged; this view has no compact mode, so every filtered file
        /// is shown.
        /// </summary>
        protected override System.Collections.IEnumerable GetFileObjectCollection(System.Collections.IEnumerable fileObjectCollection)
        {
            return fileObjectCollection;
        }

        public FilteredListControl()
        {
            InitializeComponent();

            // Both assignments are needed for the base class, which reads the grid and the header
            // checkbox through these properties.
            this.SortKeepingDataGrid = this.DataGrid;
            this.MarkAllCheckBox = this.DataGrid_MarkAllCheckBox;
        }

        private void DataGridRow_MouseRightButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            MainWindow.ThisMainWindow?.DiskStatContent.DataGridRow_MouseRightButtonUp(this.SortKeepingDataGrid, Main.Content.ContextMenuType.DataGridRow_FilteredFiles, sender, e);
        }


        /// <summary>
        /// This is the DataContext changed function so that the ItemsSource can be set in XAML to "{Binding FilteredFiles}".
        /// </summary>
        public override void UpdateDataContext()
        {
            // Any other context, including null, leaves the grid as it was instead of throwing on
            // the cast.
            if (this.DataContext == null || this.DataContext is FileObject == false)
            {
                return;
            }

            var filteredFiles = ((FileObject)this.DataContext).FilteredFiles;
            this.ScanProgressControl.HasData = filteredFiles != null;
            this.ScanProgressControl.DataCount = filteredFiles?.Count ?? 0;

            // Sorts by column 0 ascending; -1 gives no second sort column.
            this.SetItemSource(filteredFiles,
                0, System.ComponentModel.ListSortDirection.Ascending,
                -1, System.ComponentModel.ListSortDirection.Ascending);
        }

        public override void UpdateMarkAllCheckBox()
        {
            // Set the check state of MarkAll checkbox in the DataGridHeader to the state of ALL items in SortableBindingList.
            this.DataGrid_MarkAllCheckBox.IsChecked = this.AreAllItemsChecked(this.DataGrid.Items);
        }
    }
}
