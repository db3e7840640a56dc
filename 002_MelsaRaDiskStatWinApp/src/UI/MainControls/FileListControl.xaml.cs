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

            // The header checkbox is bound to the current FileObject. Unlike the other views, this
            // view assigns no MarkAllCheckBox or item source here.
            DataGrid_MarkAllCheckBox.DataContext = DataContext;
        }

        protected bool FilterItem(object e)
        {
            // Only FileObjects that pass CheckFilter are listed.
            return e is FileObject p && p.CheckFilter;
        }
    }
}
