using MelsaRa.DiskStat.WinApp.Logic;
using MelsaRa.DiskStat.WinApp.Main;
using MelsaRa.DiskStat.WinApp.UI.Controls;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MelsaRa.DiskStat.WinApp.UI.MainControls
{
    /// <summary>
    /// Base of the list views: the derived control assigns its grid (and, where it has one, the
    /// mark-all header checkbox) after InitializeComponent. A DataContext change calls
    /// UpdateDataContext while the view is shown; a hidden tab is refreshed by Content when it is
    /// selected.
    /// </summary>
    public class BaseFilesControl : UserControl
    {
        private SortKeepingDataGrid _sortKeepingDataGrid;

        /// <summary>
        /// Keys and the right-click menu of the grid itself are handed to Content, as in the tree.
        /// </summary>
        protected SortKeepingDataGrid SortKeepingDataGrid
        {
            get => _sortKeepingDataGrid;
            set
            {
                _sortKeepingDataGrid = value;
                value.PreviewKeyDown += (sender, e) => MainWindow.ThisMainWindow?.DiskStatContent.HandlePreviewKeyDown(SelectedItems, e);
                value.MouseRightButtonUp += (sender, e) => MainWindow.ThisMainWindow?.DiskStatContent.DataGrid_MouseRightButtonUp(sender, e);
            }
        }

        protected CheckBox MarkAllCheckBox { get; set; }

        /// <summary>
        /// Set while the header is refreshed from code, so its Checked/Unchecked events do not mark
        /// or unmark every row.
        /// </summary>
        private bool IsMarkAllCheckBoxUpdating;

        public BaseFilesControl()
        {
            DataContextChanged += (sender, e) =>
            {
                if (IsVisible)
                {
                    UpdateDataContext();
                }
            };
        }

        /// <summary>
        /// The rows of the collection passed to SetItemSource; views with a compact mode reduce it.
        /// </summary>
        protected virtual IEnumerable GetFileObjectCollection(IEnumerable fileObjectCollection)
        {
            return fileObjectCollection;
        }

        public virtual void UpdateDataContext()
        {
        }

        public virtual void UpdateMarkAllCheckBox()
        {
        }

        /// <summary>
        /// The selected FileObject rows without roots; empty when the first selected row is not a
        /// FileObject.
        /// </summary>
        public FileObjectCollection SelectedItems => SortKeepingDataGrid?.SelectedItemsClean;

        /// <summary>
        /// The column indexes are the default sort; they apply only while the grid has no sort of
        /// its own yet, since the grid keeps the last chosen sort for every new collection.
        /// </summary>
        public void SetItemSource(IEnumerable fileObjectCollection, int columnIndexFirst, ListSortDirection sortDirectionFirst, int columnIndexSecond, ListSortDirection sortDirectionSecond)
        {
            if (SortKeepingDataGrid == null)
            {
                return;
            }

            // Setting the defaults while no source is shown sorts nothing yet; the grid applies
            // them when the first source arrives.
            if (SortKeepingDataGrid.ItemsSource == null)
            {
                SortKeepingDataGrid.Sort(columnIndexFirst, sortDirectionFirst, columnIndexSecond, sortDirectionSecond);
            }

            var itemsSource = fileObjectCollection == null ? null : GetFileObjectCollection(fileObjectCollection);
            // The same collection again (a folder analyzed meanwhile, or one another list showed
            // meanwhile) is set anew, so that this grid's own sort and filter apply to it again.
            if (itemsSource != null && itemsSource == SortKeepingDataGrid.ItemsSource)
            {
                SortKeepingDataGrid.ItemsSource = null;
            }

            SortKeepingDataGrid.ItemsSource = itemsSource;
        }

        public void RefreshFilter()
        {
            SortKeepingDataGrid?.RefreshFilter();
        }

        /// <summary>
        /// True when every FileObject row is marked, false when none is, null for a mix (a
        /// partly marked folder counts as a mix). No rows give false.
        /// </summary>
        public bool? AreAllItemsChecked(ItemCollection items)
        {
            return GetCheckState(items.OfType<FileObject>().Select(p => p.Marked));
        }

        public bool? AreAllFileObjectTypeItemsChecked(ItemCollection items)
        {
            return GetCheckState(items.OfType<FileObjectType>().Select(p => p.Marked));
        }

        private static bool? GetCheckState(IEnumerable<bool?> marks)
        {
            bool anyMarked = false, anyUnmarked = false;
            foreach (bool? marked in marks)
            {
                anyMarked |= marked != false;
                anyUnmarked |= marked != true;
            }

            return anyMarked && anyUnmarked ? null : anyMarked;
        }

        /// <summary>
        /// Sets the mark-all header to the state of the rows shown in the grid.
        /// </summary>
        public void UpdateDataGridMarkAllHeaders()
        {
            if (MarkAllCheckBox == null || SortKeepingDataGrid == null)
            {
                return;
            }

            IsMarkAllCheckBoxUpdating = true;
            MarkAllCheckBox.IsChecked = AreAllItemsChecked(SortKeepingDataGrid.Items);
            IsMarkAllCheckBoxUpdating = false;
        }

        protected void MarkedHeader_Checked(object sender, RoutedEventArgs e)
        {
            MarkAll(true);
        }

        protected void MarkedHeader_Unchecked(object sender, RoutedEventArgs e)
        {
            MarkAll(false);
        }

        /// <summary>
        /// Marks or unmarks the rows shown in the grid, so rows hidden by the filter keep their
        /// mark.
        /// </summary>
        private void MarkAll(bool value)
        {
            if (IsMarkAllCheckBoxUpdating || SortKeepingDataGrid == null)
            {
                return;
            }

            MainWindow.ThisMainWindow?.DiskStatContent.MarkAll(SortKeepingDataGrid, value);
            MainWindow.ThisMainWindow?.UpdateStatusBar();
        }

        protected void SelectedCheckBox_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.ThisMainWindow?.UpdateStatusBar();
        }

        /// <summary>
        /// The row whose mark checkbox is pressed becomes the selected row, so the row menu and the
        /// status bar refer to it.
        /// </summary>
        protected void SelectedCheckBox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (SortKeepingDataGrid != null && sender is FrameworkElement element && element.DataContext != null)
            {
                SortKeepingDataGrid.SelectedItem = element.DataContext;
            }
        }

        /// <summary>
        /// A double-clicked folder is opened in the list, a file with its program.
        /// </summary>
        protected void BaseFilesControl_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if ((sender as DataGridRow)?.DataContext is FileObject fileObject)
            {
                MainWindow.ThisMainWindow?.DiskStatContent.OpenFileOrFolderInList(fileObject, Main.Content.SelectedFolderSourceType.DataGrid);
            }
        }

        /// <summary>
        /// A click on a row makes the grid the source of the selection that menus, toolbar and
        /// status bar act on.
        /// </summary>
        protected void BaseFilesControl_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (MainWindow.ThisMainWindow != null)
            {
                MainWindow.ThisMainWindow.DiskStatContent.SelectedFolderSource = Main.Content.SelectedFolderSourceType.DataGrid;
                MainWindow.ThisMainWindow.UpdateStatusBar();
            }
        }
    }
}
