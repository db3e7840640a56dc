/*
 * Shows the file-type statistics of the FileObject in DataContext and lets the user mark whole
 * file types. Checking or unchecking a row's box sets that type's Marked flag and calls MarkAll
 * with the current folder, and the header box does the same for every type in FileTypeStats. Each
 * of these paths runs under a wait cursor and refreshes the main window's status bar afterwards.
 * The header handlers return early while the content reports that mark-all headers are updating,
 * so header changes made during that update do not re-mark every type.
 */
using MelsaRa.DiskStat.WinApp.Main;
using MelsaRa.DiskStat.WinApp.UI.Controls;
using MelsaRa.Shared.Lib.UI.Support;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MelsaRa.DiskStat.WinApp.UI.MainControls
{
    /// <summary>
    /// Interaktionslogik für FileTypesControl.xaml
    /// </summary>
    public partial class FileTypesControl : BaseFilesControl
    {
        protected override IEnumerable GetFileObjectCollection(IEnumerable fileObjectCollection)
        {
            return fileObjectCollection;
        }

        public FileTypesControl()
        {
            InitializeComponent();

            SortKeepingDataGrid = DataGrid;
            MarkAllCheckBox = DataGrid_MarkAllCheckBox;
        }

        private void DataGridRow_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            MainWindow.ThisMainWindow?.DiskStatContent.DataGridRow_MouseRightButtonUp(this.SortKeepingDataGrid, MelsaRa.DiskStat.WinApp.Main.Content.ContextMenuType.DataGridRow_FileTypeStats, sender, e);
        }

        private void DiskStatFileTypeStats_MarkedHeader_Checked(object sender, RoutedEventArgs e)
        {
            if (MainWindow.ThisMainWindow?.DiskStatContent.IsDataGridMarkAllHeadersUpdating == true)
            {
                return;
            }

            var fileObject = (DataContext as FileObject);
            // Without a FileObject or its FileTypeStats, nothing is marked and the status bar is
            // not refreshed.
            if (fileObject?.FileTypeStats != null)
            {
                using (new WaitCursor())
                {
                    foreach (var fileObjectType in fileObject.FileTypeStats)
                    {
                        fileObjectType.Marked = true;
                        fileObjectType.MarkAll(fileObject, true);
                    }

                    // The status bar is refreshed once after all types are marked, still under the
                    // wait cursor.
                    MainWindow.ThisMainWindow?.UpdateStatusBar();
                }
            }
        }

        private void DiskStatFileTypeStats_MarkedHeader_Unchecked(object sender, RoutedEventArgs e)
        {
            if (MainWindow.ThisMainWindow?.DiskStatContent.IsDataGridMarkAllHeadersUpdating == true)
            {
                return;
            }

            var fileObject = (DataContext as FileObject);
            if (fileObject?.FileTypeStats != null)
            {
                using (new WaitCursor())
                {
                    foreach (var fileObjectType in fileObject.FileTypeStats)
                    {
                        fileObjectType.Marked = false;
                        fileObjectType.MarkAll(fileObject, false);
                    }

                    MainWindow.ThisMainWindow?.UpdateStatusBar();
                }
            }
        }

        private void DiskStatFileTypeStats_Marked_Checked(object sender, RoutedEventArgs e)
        {
            // The checkbox's DataContext is its row's FileObjectType, and any other sender is
            // ignored.
            var fileObjectType = (sender as FrameworkElement)?.DataContext as FileObjectType;
            if (fileObjectType != null)
            {
                using (new WaitCursor())
                {
                    fileObjectType.Marked = true;
                    // If DataContext is not a FileObject, MarkAll receives null as the folder.
                    fileObjectType.MarkAll((DataContext as FileObject), true);

                    MainWindow.ThisMainWindow?.UpdateStatusBar();
                }
            }
        }

        private void DiskStatFileTypeStats_Marked_Unchecked(object sender, RoutedEventArgs e)
        {
            var fileObjectType = (sender as FrameworkElement)?.DataContext as FileObjectType;
            if (fileObjectType != null)
            {
                using (new WaitCursor())
                {
                    fileObjectType.Marked = false;
                    fileObjectType.MarkAll((DataContext as FileObject), false);

                    MainWindow.ThisMainWindow?.UpdateStatusBar();
                }
            }
        }

        public override void UpdateDataContext()
        {
            if (DataContext == null || !(DataContext is FileObject))
            {
                return;
            }

            var fileObject = (FileObject)DataContext;
            ScanProgressControl.HasData = fileObject.HasFolderAnalysisData;
            // Count is read without a null check, so FileTypeStats must be set whenever
            // DataContext is a FileObject.
            ScanProgressControl.DataCount = fileObject.FileTypeStats.Count;
            // Primary sort is 3 descending, and -1 is passed as the secondary index, as in the
            // duplicates list.
            SetItemSource(fileObject.FileTypeStats, 3, System.ComponentModel.ListSortDirection.Descending, -1, System.ComponentModel.ListSortDirection.Ascending);
        }

        public override void UpdateMarkAllCheckBox()
        {
            // Header state comes from the grid's current items through
            // AreAllFileObjectTypeItemsChecked, not from FileTypeStats directly.
            DataGrid_MarkAllCheckBox.IsChecked = AreAllFileObjectTypeItemsChecked(DataGrid.Items);
        }
    }
}
