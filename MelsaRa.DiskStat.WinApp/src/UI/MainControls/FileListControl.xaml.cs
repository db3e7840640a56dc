using MelsaRa.DiskStat.WinApp.Main;
using MelsaRa.DiskStat.WinApp.UI.Controls;
using MelsaRa.Shared.Lib;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace MelsaRa.DiskStat.WinApp.UI.MainControls
{
    /// <summary>
    /// Interaktionslogik für FileListControl.xaml
    /// </summary>
    public partial class FileListControl : BaseFilesControl
    {
        protected override IEnumerable GetFileObjectCollection(IEnumerable fileObjectCollection)
        {
            return fileObjectCollection;
        }

        public FileListControl()
        {
            InitializeComponent();

            SortKeepingDataGrid = DataGrid;
            SortKeepingDataGrid.FilterItemCallback = FilterItem;
        }

        private void DataGridRow_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            MainWindow.ThisMainWindow?.DiskStatContent.DataGridRow_MouseRightButtonUp(this.SortKeepingDataGrid, MelsaRa.DiskStat.WinApp.Main.Content.ContextMenuType.DataGridRow, sender, e);
        }

        public override void UpdateDataContext()
        {
            if (DataContext == null || !(DataContext is FileObject))
            {
                return;
            }

            // Listed by size on disk, then by name. The rows come first, so the header checkbox,
            // bound to the current FileObject (no MarkAllCheckBox), marks no rows of the folder
            // shown before.
            SetItemSource(((FileObject)DataContext).Children,
                4, System.ComponentModel.ListSortDirection.Descending,
                2, System.ComponentModel.ListSortDirection.Ascending);
            DataGrid_MarkAllCheckBox.DataContext = DataContext;
        }

        protected bool FilterItem(object item)
        {
            // Only FileObjects that pass CheckFilter are listed.
            return item is FileObject fileObject && fileObject.CheckFilter;
        }
    }
}
