using MelsaRa.DiskStat.WinApp.Main;
using static MelsaRa.DiskStat.WinApp.Main.Content;
using MelsaRa.DiskStat.WinApp.UI.Controls;
using MelsaRa.DiskStat.WinApp.ViewModels;
using MelsaRa.Shared.Lib.UI;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MelsaRa.DiskStat.WinApp.UI.MainControls
{
  /// <summary>
  /// Interaction logic for VolumeListControl.xaml
  /// </summary>
  public partial class VolumeListControl : BaseFilesControl
  {
    /// <summary>
    /// The volume list shows the collection as given, with no filtering or reshaping before
    /// binding.
    /// </summary>
    protected override IEnumerable GetFileObjectCollection(IEnumerable fileObjectCollection) => fileObjectCollection;

    public VolumeListControl()
    {
      InitializeComponent();
      // Registers the grid with the base class so sorting and row context menus act on this grid.
      SortKeepingDataGrid = DataGrid;
    }

    /// <summary>
    /// Gets the count of items in the data grid.
    /// </summary>
    public long Count => DataGrid.Items?.Count ?? 0;

    /// <summary>
    /// Right-click on a row is handed to the main content with the row menu type; nothing happens
    /// when there is no main window.
    /// </summary>
    private void DataGridRow_MouseRightButtonUp(object sender, MouseButtonEventArgs e) => MainWindow.ThisMainWindow?.DiskStatContent.DataGridRow_MouseRightButtonUp(dataGrid: SortKeepingDataGrid, contextMenuType: ContextMenuType.DataGridRow, sender: sender, e: e);

    public override void UpdateDataContext()
    {
      // Only a FileObject context is passed to the mark-all checkbox; any other or null context
      // leaves its previous context in place.
      if (this.DataContext == null || !(this.DataContext is FileObject))
        return;
      // Filled like the other lists, only while shown, so a hidden volume list leaves the file
      // list's sort and filter alone.
      SetItemSource(((FileObject)DataContext).Children, 0, System.ComponentModel.ListSortDirection.Ascending, -1, System.ComponentModel.ListSortDirection.Ascending);
      this.DataGrid_MarkAllCheckBox.DataContext = this.DataContext;
    }
  }
}
