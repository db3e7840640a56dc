/*
 * Shows, in a sortable grid, the duplicates of the FileObject set as DataContext, and hides itself
 * when there is nothing to show. The constructor binds a dependency property to DataContext, so
 * each DataContext change runs UpdateDataContext. That method fills the grid through the base
 * class and sets visibility. Right-clicks and key presses are forwarded to the main window's
 * content.
 */
using MelsaRa.DiskStat.LibEngine.DataStructures;
using MelsaRa.DiskStat.WinApp.Main;
using MelsaRa.DiskStat.WinApp.UI.MainControls;
using MelsaRa.DiskStat.WinApp.UI.Controls;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;

namespace MelsaRa.DiskStat.WinApp.UI.Controls
{
    public partial class DuplicatesControl : BaseFilesControl
    {
        /// <summary>
        /// Exists only to notice DataContext changes: its value is never read, and its change
        /// callback refreshes the control.
        /// </summary>
        public static readonly DependencyProperty BoundDataContextProperty = DependencyProperty.Register(
            "BoundDataContext",
            typeof(object),
            typeof(DuplicatesControl),
            new PropertyMetadata(null, new PropertyChangedCallback(OnBoundDataContextChanged)));

        public DuplicatesControl()
        {
            InitializeComponent();
            SortKeepingDataGrid = DiskStatDuplicatesOfThisFile;
            // Set a dummy binding to enforce a databind evaluation, which will trigger a call to OnBoundDataContextChanged.
            SetBinding(BoundDataContextProperty, new Binding());
        }

        private static void OnBoundDataContextChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender is DuplicatesControl control)
            {
                control.UpdateDataContext();
            }
        }

        /// <summary>
        /// The collection reaches the base class unchanged, so the grid shows the duplicates
        /// exactly as the FileObject holds them.
        /// </summary>
        protected override IEnumerable GetFileObjectCollection(IEnumerable fileObjectCollection)
        {
            return fileObjectCollection;
        }

        public override void UpdateDataContext()
        {
            // The type test alone already rejects null; any non-FileObject context collapses the
            // control without touching the grid.
            if (DataContext == null || !(DataContext is FileObject))
            {
                Visibility = Visibility.Collapsed;
                return;
            }

            SetItemSource((DataContext as FileObject)?.DuplicatesOfThisFile, 2, ListSortDirection.Descending, -1, ListSortDirection.Ascending);
            DataGrid_MarkAllCheckBox.DataContext = DataContext;
            // A FileObject with zero duplicates also collapses the control, so an empty grid is
            // never shown.
            Visibility = (DataContext as FileObject)?.DuplicatesOfThisFileCount > 0 ? Visibility.Visible : Visibility.Collapsed;
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            // Clearing DataContext fires OnBoundDataContextChanged, and UpdateDataContext then
            // collapses the control.
            DataContext = null;
        }

        private void DataGridRow_DuplicatesControl_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            MainWindow.ThisMainWindow?.DiskStatContent.DuplicatesListControl.DataGridRow_MouseRightButtonUp(sender, e);
        }

        private void DiskStatDuplicatesOfThisFile_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            MainWindow.ThisMainWindow?.DiskStatContent.HandlePreviewKeyDown(SelectedItems, e);
        }
    }
}
