using MelsaRa.DiskStat.WinApp.Logic;
using MelsaRa.DiskStat.WinApp.Main;

namespace MelsaRa.DiskStat.WinApp.UI.MainControls
{
    public partial class MarkedListControl : BaseFilesControl
    {
        /// <summary>
        /// Marked items are shown unchanged, as this view has no compact mode.
        /// </summary>
        protected override System.Collections.IEnumerable GetFileObjectCollection(System.Collections.IEnumerable fileObjectCollection)
        {
            return fileObjectCollection;
        }

        public MarkedListControl()
        {
            InitializeComponent();

            this.SortKeepingDataGrid = this.DataGrid;
            this.MarkAllCheckBox = this.DataGrid_MarkAllCheckBox;
        }

        private void DataGridRow_MouseRightButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            MainWindow.ThisMainWindow?.DiskStatContent.DataGridRow_MouseRightButtonUp(this.SortKeepingDataGrid, Main.Content.ContextMenuType.DataGridRow_FilteredFiles, sender, e);
        }


        /// <summary>
        /// This is the DataContext changed function so that the ItemsSource can be set in XAML to "{Binding Source={x:Static logic:FileObject.MarkedFileObjects}}".
        /// </summary>
        public override void UpdateDataContext()
        {
            // The source is the static MarkedFileObjects, not the DataContext, so this runs
            // whatever the DataContext holds, even null.
            this.SetItemSource(FileObject.MarkedFileObjects,
                0, System.ComponentModel.ListSortDirection.Ascending,
                -1, System.ComponentModel.ListSortDirection.Ascending);

            // The argument is true only when no item is marked (MarkedCount of zero or less).
            this.ScanProgressControl.UpdateVisibility(FileObject.MarkedCount <= 0);
        }

        public override void UpdateMarkAllCheckBox()
        {
            // Set the check state of MarkAll checkbox in the DataGridHeader to the state of ALL items in SortableBindingList.
            this.DataGrid_MarkAllCheckBox.IsChecked = this.AreAllItemsChecked(this.DataGrid.Items);
        }
    }
}
