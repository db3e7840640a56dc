/*
 * Hosts the main content area: a folder tree, a row of tabs with lists and charts for the selected
 * folder, a navigation bar and a filter pane that can be hidden, and connects context menus,
 * keyboard shortcuts and file operations to them. Everything turns on the SelectedFolder
 * dependency property. SelectFolder sets it, and its change callback selects the matching tree
 * node, updates statistics, path and navigation history, and syncs the mark-all headers, while the
 * selected tab decides which control UpdateItemSource refreshes. Context menus are rebuilt on each
 * right click by GetContextMenu, and their handlers find their data grid by walking up from the
 * menu's placement target. Copy and Cut store items in FileObjectsToBePasted until Paste moves or
 * copies them into the selected folder, and pane widths are saved on hide and restored on show.
 */
using MelsaRa.DiskStat.FileSystem.Abstraction.System;
using MelsaRa.DiskStat.LibEngine.Configuration;
using MelsaRa.DiskStat.WinApp.Dialogs;
using MelsaRa.DiskStat.WinApp.Logic;
using MelsaRa.DiskStat.WinApp.Logic.Navigation;
using MelsaRa.DiskStat.WinApp.Properties;
using MelsaRa.DiskStat.WinApp.UI.Charts;
using MelsaRa.DiskStat.WinApp.UI.Controls;
using MelsaRa.DiskStat.WinApp.UI.MainControls;
using MelsaRa.Shared.Lib.UI.Dialogs;
using MelsaRa.Shared.Lib.UI.Support;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace MelsaRa.DiskStat.WinApp.Main
{
    /// <summary>
    /// Interaction logic for Content.xaml
    /// </summary>
    public partial class Content : UserControl
    {
        /// <summary>
        /// True only while UpdateDataGridMarkAllHeaders syncs the header check boxes. The mark-all
        /// handlers test it, so the check state changes raised by that sync do not mark or unmark
        /// every row of a grid.
        /// </summary>
        public bool IsDataGridMarkAllHeadersUpdating { get; private set; }

        /// <summary>
        /// Picks which builder GetContextMenu uses. Each value except DataGrid expects a collection
        /// whose first element is the item the menu is built for.
        /// </summary>
        public enum ContextMenuType
        {
            DataGrid,
            DataGridRow,
            DataGridRow_FilteredFiles,
            DataGridRow_FileTypeStats,
            DataGridRow_Duplicates,
            TreeView,
            TreeMap,
        }

        /// <summary>
        /// Records which view made the current folder selection.
        /// IsAnyFileObjectSelectedInDataGridOrTreeView reads it to decide whether the tree or the
        /// current tab's grid counts as the selection.
        /// </summary>
        public enum SelectedFolderSourceType
        {
            None,
            TreeView,
            DataGrid,
            TreeMap,
        }

        /// <summary>
        /// Set by SelectFolder only when a source is passed, so a call without one keeps the
        /// previous source.
        /// </summary>
        public SelectedFolderSourceType SelectedFolderSource { get; set; }

        /// <summary>
        /// The source is stored before the folder because assigning SelectedFolder runs the change
        /// callback at once, and the code it reaches should already see the new source. Passing the
        /// current folder again changes only the source, since the setter skips equal values.
        /// </summary>
        public void SelectFolder(FileObject fileObject, SelectedFolderSourceType? selectedFolderSource = null)
        {
            if (selectedFolderSource.HasValue)
            {
                SelectedFolderSource = selectedFolderSource.Value;
            }

            SelectedFolder = fileObject;
        }

        /// <summary>
        /// Registered with a change callback, so the refresh in SelectedFolderChanged runs only
        /// when the value changes. The setter is private, so other code changes the folder through
        /// SelectFolder.
        /// </summary>
        public static readonly DependencyProperty SelectedFolderProperty =
            DependencyProperty.Register(nameof(SelectedFolder), typeof(FileObject), typeof(Content),
                new PropertyMetadata(OnSelectedFolderChangedCallBack));

        public FileObject SelectedFolder
        {
            get { return (FileObject)GetValue(SelectedFolderProperty); }
            private set
            {
                // Skips SetValue for an unchanged value; the property system would not raise a
                // change callback for it either.
                if (SelectedFolder != value)
                {
                    SetValue(SelectedFolderProperty, value);
                }
            }
        }

        /// <summary>
        /// Static callback required by the property metadata. It forwards to the instance whose
        /// value changed and ignores senders that are not Content.
        /// </summary>
        private static void OnSelectedFolderChangedCallBack(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            (sender as Content)?.SelectedFolderChanged();
        }

        /// <summary>
        /// Back and forward history of folder and tab pairs. The constructor connects its callbacks
        /// to the navigation bar.
        /// </summary>
        public FolderNavigation FolderNavigation = new FolderNavigation();
        /// <summary>
        /// Folder for which UpdateSelectedFolder last updated statistics, path and history.
        /// Comparing against it keeps those steps from running twice for the same folder.
        /// </summary>
        private FileObject LastSelectedFolder;

        /// <summary>
        /// Items remembered by Shell_Copy or Shell_Cut until Shell_Paste. This control owns the
        /// collection and refills it in place instead of replacing it.
        /// </summary>
        private FileObjectCollection FileObjectsToBePasted = new FileObjectCollection();

        /// <summary>
        /// Widths saved when the filter pane is hidden and put back when it is shown again, so a
        /// width the user dragged survives a hide and show.
        /// </summary>
        private GridLength FilterOptionsControlColumnWidth;
        private GridLength FilterOptionsControlGridSplitterColumnWidth;
        /// <summary>
        /// True when the remembered items came from Cut, which makes Paste move them and then
        /// forget them. False makes Paste copy them and keep them for further pastes.
        /// </summary>
        private bool CutFileObjects;
        /// <summary>
        /// Widths of the tree column and its splitter, captured by Init_ShowNavigationPane and put
        /// back by ShowNavigationPane.
        /// </summary>
        private GridLength DiskStatTreeColumnWidth;
        private GridLength GridSplitterColumnWidth;

        public Content()
        {
            InitializeComponent();

            // The callbacks are set after InitializeComponent because NavigationBar is created
            // there. A path taken from history comes back through
            // NavigationBar_UpdatePathEventCallback, and a typed path goes through
            // NavigationBar_PathEnteredByUserEventCallback.
            FolderNavigation.UpdateNavigationButtonsCallback = NavigationBar.UpdateNavigationButtons;
            FolderNavigation.UpdatePathEventCallback = NavigationBar_UpdatePathEventCallback;
            FolderNavigation.PathUpdatedCallback = NavigationBar_PathEnteredByUserEventCallback;
            NavigationBar.FolderNavigation = FolderNavigation;
        }

        /// <summary>
        /// Runs on every change of SelectedFolder, including a change to null. After the tabs are
        /// pointed at the new folder, the tree node is expanded and selected, UpdateSelectedFolder
        /// updates statistics, path and history, and only then are the headers and navigation
        /// buttons refreshed. If the new value is null, UpdateSelectedFolder selects
        /// FileObject.Computer, which re-enters this method for that folder before the outer call
        /// finishes.
        /// </summary>
        private void SelectedFolderChanged()
        {
            // The tabs' context follows the new folder before they are refreshed below.
            TabControl_Content.GetBindingExpression(DataContextProperty)?.UpdateTarget();
            NavigateInSelectedFolder(SelectedFolder);
            UpdateSelectedFolder();
            UpdateDataGridMarkAllHeaders();

            // Both calls go through the main window's static instance and are skipped when it is
            // null.
            MainWindow.ThisMainWindow?.DiskStatNavigation.Update();
            MainWindow.ThisMainWindow?.DiskStatContent.NavigationBar.UpdateNavigationButtons();

            FilterOptionsControl.UpdateHint();

            // Returns focus to the enclosing data grid when the focused element sits inside one. A
            // focused element that is not a DependencyObject, or one outside any grid, makes
            // GetParent return null, and focus is left alone.
            IInputElement focusedControl = Keyboard.FocusedElement;
            SortKeepingDataGrid sortKeepingDataGrid = GetParent<SortKeepingDataGrid>(focusedControl as System.Windows.DependencyObject);
            sortKeepingDataGrid?.Focus();
        }

        /// <summary>
        /// Syncs the mark-all header check box of six list controls with their rows. The flag set
        /// around the calls tells MarkedHeader_Checked, MarkedHeader_Unchecked and the mark-all
        /// menu handlers to ignore the check events raised here.
        /// </summary>
        public void UpdateDataGridMarkAllHeaders()
        {
            IsDataGridMarkAllHeadersUpdating = true;
            FilteredListControl.UpdateMarkAllCheckBox();
            MarkedListControl.UpdateMarkAllCheckBox();
            FileTypesControl.UpdateMarkAllCheckBox();
            LargestFilesControl.UpdateMarkAllCheckBox();
            LargestFoldersControl.UpdateMarkAllCheckBox();
            DiskStatistics.UpdateMarkAllCheckBox();
            IsDataGridMarkAllHeadersUpdating = false;
        }

        /// <summary>
        /// WPF can raise Loaded again when the control is re-added to the visual tree, so Init and
        /// its width capture can run more than once.
        /// </summary>
        public void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            Init();
        }

        /// <summary>
        /// The filtered list tab starts hidden and is shown by SetFilter once a filter with data is
        /// applied. The filter pane and navigation pane widths are captured here so later hide and
        /// show calls have values to restore.
        /// </summary>
        private void Init()
        {
            Tab_FilteredFileList.Visibility = Visibility.Collapsed;

            Init_FilterOptionsControl();
            Init_ShowNavigationPane();
        }

        /// <summary>
        /// Folders are selected in place and files are opened with their associated program. A
        /// sub-root counts as a folder without the existence check, because the || stops at
        /// IsSubRoot. Any exception from the check, the open or the folder change shows one error
        /// message with the item's full path. A null item does nothing.
        /// </summary>
        public void OpenFileOrFolderInList(FileObject selectedItem, SelectedFolderSourceType selectedFolderSource)
        {
            try
            {
                if (selectedItem != null)
                {
                    if (selectedItem.IsSubRoot || AbstractOperations.DirectoryExists(selectedItem.AbstractObject))
                    {
                        SelectFolder(selectedItem, selectedFolderSource);
                    }
                    else
                    {
                        AbstractOperations.OpenFile(selectedItem.AbstractObject);
                    }
                }
            }
            catch
            {
                string fullPath = selectedItem?.FullPath ?? string.Empty;
                MessageBoxEx.Show(string.Format(Properties.Resources.Content_OpenFileOrFolderInList_Error_Message, fullPath),
                    Properties.Resources.Content_OpenFileOrFolderInList_Error_Title,
                    MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Looks up a drive whose FullName equals the name, ignoring case, and only expands and
        /// selects its tree node; SelectedFolder is not assigned here. The first match wins, and no
        /// match does nothing.
        /// </summary>
        public void NavigateInSelectedVolume(string name)
        {
            foreach (FileObject drive in FileObject.AllDrives)
            {
                if (string.Compare(drive.FullName, name, true) == 0)
                {
                    NavigateInSelectedFolder(drive);
                    break;
                }
            }
        }

        /// <summary>
        /// Expands the tree along the folder's ancestors and selects its node. Items are popped
        /// from the top of the stack, and at each level the current container generator is asked
        /// for that item's TreeViewItem before the walk descends into that item's own generator.
        /// UpdateLayout runs before each lookup so that containers for newly expanded nodes exist;
        /// without it ContainerFromItem can return null. A null folder returns at once.
        /// </summary>
        private void NavigateInSelectedFolder(FileObject fileObject)
        {
            if (fileObject == null)
            {
                return;
            }

            // Build a stack from the given FileObject up to its root parent. This is needed
            // to be able to expand the nodes including its parent nodes.
            Stack<FileObject> itemsToExpand = new Stack<FileObject>();
            // For a folder B whose parent A has no parent, the pushes are B then A, so the pops
            // give A first and B last.
            itemsToExpand.Push(fileObject);
            FileObject parentFileObject = fileObject.Parent;
            while (parentFileObject != null)
            {
                itemsToExpand.Push(parentFileObject);
                parentFileObject = parentFileObject.Parent;
            }

            ItemContainerGenerator parentItemContainerGenerator = DiskStatTree.ItemContainerGenerator;
            // Now we can navigate to the tree view item. If expanded, we can continue
            // with its child item container generator to go on deeper.
            while (itemsToExpand.Count > 0)
            {
                FileObject fileObjectToExpand = itemsToExpand.Pop();
                DiskStatTree.UpdateLayout();
                TreeViewItem parentTreeViewItem = (TreeViewItem)parentItemContainerGenerator.ContainerFromItem(fileObjectToExpand);
                // When no container is found for an item, the loop pops the next item and keeps
                // using the same generator.
                if (parentTreeViewItem != null)
                {
                    if (itemsToExpand.Count == 0)
                    {
                        // Reached the wanted item, so select it in the tree view
                        parentTreeViewItem.BringIntoView();
                        parentTreeViewItem.IsSelected = true;
                        break;
                    }
                    else
                    {
                        // A collapsed ancestor ends the walk. This method does not set IsExpanded,
                        // so the children of a collapsed node have no containers and the target
                        // stays unselected.
                        if (!parentTreeViewItem.IsExpanded)
                        {
                            break; // terminate if the node is not expanded
                        }

                        parentItemContainerGenerator = parentTreeViewItem.ItemContainerGenerator;
                    }
                }
            }
        }

        /// <summary>
        /// Delegates to the selected folder and does nothing when no folder is selected.
        /// </summary>
        public void UpdateCategoryWithFileTypeVisibility()
        {
            SelectedFolder?.UpdateCategoryWithFileTypeVisibility();
        }

        /// <summary>
        /// Falls back to FileObject.Computer when nothing is selected. Selecting it re-enters
        /// SelectedFolderChanged, whose nested call runs the steps below first, so this outer call
        /// then stops at the LastSelectedFolder check. Without a computer object it returns with
        /// nothing selected.
        /// </summary>
        public void UpdateSelectedFolder()
        {
            if (SelectedFolder == null)
            {
                if (FileObject.Computer != null)
                {
                    SelectFolder(FileObject.Computer, SelectedFolderSourceType.TreeView);
                }
                else
                {
                    return;
                }
            }

            // Stops repeated work for the same folder, for example after a nested change callback
            // has already handled it.
            if (LastSelectedFolder == SelectedFolder)
            {
                return;
            }

            // Stored before the updates, so any call that reaches this method during them for the
            // same folder returns at the check above. The history entry pairs the folder with the
            // tab shown now.
            LastSelectedFolder = SelectedFolder;
            MainWindow.ThisMainWindow?.UpdateStatistics();
            NavigationBar.UpdatePath(SelectedFolder);

            FolderNavigation.Add(new FolderNavigation.NavigationHistory() { FileObject = SelectedFolder, TabItem = SelectedTab });
        }

        /// <summary>
        /// Follows IsVisible, which is false while the filtered tab is collapsed and also while the
        /// whole control is not shown.
        /// </summary>
        public bool IsFilteredFileListVisible
        {
            get
            {
                return Tab_FilteredFileList.IsVisible;
            }
        }

        /// <summary>
        /// Does nothing unless a folder is selected and its SetFilter returns true. An empty filter
        /// clears the filtered grid and hides its tab; a filter with data shows the tab, selects
        /// it, and then either starts a scan or refreshes the visible list.
        /// </summary>
        public void SetFilter(LibEngine.DataStructures.Filter filter)
        {
            if (SelectedFolder?.SetFilter(filter) == true)
            {
                if (!filter.HasData)
                {
                    FilteredListControl.DataGrid.ItemsSource = null;
                    if (Tab_FilteredFileList.IsVisible)
                    {
                        Tab_FilteredFileList.Visibility = Visibility.Collapsed;
                        // The move to the Files tab happens only when the filtered tab was
                        // visible, so a tab selected elsewhere is kept.
                        SelectedTab = FolderNavigation.TabItemType.Files;
                    }

                    MainWindow.ThisMainWindow?.UpdateStatistics();
                }
                else
                {
                    Tab_FilteredFileList.Visibility = Visibility.Visible;
                    SelectedTab = FolderNavigation.TabItemType.FilteredFiles;

                    // When the filter needs data that the folder does not have yet, a new scan is
                    // started instead of refreshing the list.
                    if (SelectedFolder.FilterRequiresScan)
                    {
                        MainWindow.ThisMainWindow?.StartScan(null, false, false);
                    }
                    else
                    {
                        // Selecting a different tab already raises
                        // TabControl_Content_SelectionChanged, which refreshes it. This call
                        // covers the case where the filtered tab was already selected and the tab
                        // setter returned early.
                        UpdateItemSource();
                    }
                }
            }
        }

        /// <summary>
        /// Reapplies the current filter in six list controls, including the two inside
        /// DiskStatistics. FilteredListControl, MarkedListControl and FileTypesControl are not in
        /// the list.
        /// </summary>
        public void RefreshFilter()
        {
            List<BaseFilesControl> list = new List<BaseFilesControl>
            {
                FileListControl,
                LargestFilesControl,
                LargestFoldersControl,
                DiskStatistics.LargestFilesControl,
                DiskStatistics.LargestFoldersControl,
                DuplicatesListControl
            };

            foreach (BaseFilesControl control in list)
            {
                control.RefreshFilter();
            }
        }

        /// <summary>
        /// Refreshes only the control behind the selected tab, so other tabs keep their old data
        /// until they are selected, which calls this method again through
        /// TabControl_Content_SelectionChanged. TabItemType.None matches no case, and then only the
        /// status bar is updated. With no folder selected nothing runs.
        /// </summary>
        public void UpdateItemSource()
        {
            if (SelectedFolder != null)
            {
                switch (SelectedTab)
                {
                    case FolderNavigation.TabItemType.Volume:
                        VolumeListControl.UpdateDataContext();
                        break;
                    case FolderNavigation.TabItemType.Files:
                        FileListControl.UpdateDataContext();
                        break;
                    case FolderNavigation.TabItemType.FilteredFiles:
                        FilteredListControl.UpdateDataContext();
                        break;
                    case FolderNavigation.TabItemType.MarkedFiles:
                        MarkedListControl.UpdateDataContext();
                        break;
                    case FolderNavigation.TabItemType.LargestFiles:
                        LargestFilesControl.UpdateDataContext();
                        break;
                    case FolderNavigation.TabItemType.LargestFolders:
                        LargestFoldersControl.UpdateDataContext();
                        break;
                    case FolderNavigation.TabItemType.FileTypes:
                        FileTypesControl.UpdateDataContext();
                        break;
                    case FolderNavigation.TabItemType.FileCategories:
                        DiskStatFileCategoryStats.UpdateData();
                        break;
                    case FolderNavigation.TabItemType.UsedSpace:
                        DiskStatUsedSpaceStats.UpdateData();
                        break;
                    case FolderNavigation.TabItemType.Duplicates:
                        DuplicatesListControl.UpdateDataContext();
                        break;
                    case FolderNavigation.TabItemType.DiskStatistics:
                        DiskStatistics.UpdateData();
                        break;
                    case FolderNavigation.TabItemType.TreeMap:
                        TreeMapControl.UpdateData();
                        break;
                }

                MainWindow.ThisMainWindow?.UpdateStatusBar();
            }
        }

        /// <summary>
        /// Applies a history entry: the folder is selected with the tree as its source, then its
        /// tab is restored. Both steps can reach FolderNavigation.Add, through UpdateSelectedFolder
        /// and TabControl_Content_SelectionChanged.
        /// </summary>
        private void NavigationBar_UpdatePathEventCallback(FolderNavigation.NavigationHistory navigationHistory)
        {
            SelectFolder(navigationHistory.FileObject, SelectedFolderSourceType.TreeView);
            SelectedTab = navigationHistory.TabItem;
        }

        /// <summary>
        /// Handles a path typed in the navigation bar and returns whether it was accepted. The path
        /// is tried as a file first, so the folder checks run only when AbstractOperations.OpenFile
        /// returns false. A missing directory shows an error, and an existing one is looked up in
        /// the FileObject.Computer tree; a path not found there returns false without a message.
        /// </summary>
        private bool NavigationBar_PathEnteredByUserEventCallback(string path)
        {
            if (AbstractOperations.OpenFile(path))
            {
                // move the focus to the tree view
                FocusManager.SetFocusedElement(FocusManager.GetFocusScope(DiskStatTree), DiskStatTree);
                return true;
            }
            else if (!AbstractOperations.DirectoryExists(path))
            {
                MessageBoxEx.Show(Properties.Resources.Msg_InvalidPath_Text, Properties.Resources.Msg_InvalidPath_Title, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            else
            {
                FileObject fileObject = FileObject.Computer?.Find(path);
                if (fileObject != null)
                {
                    NavigationBar_UpdatePathEventCallback(new FolderNavigation.NavigationHistory() { FileObject = fileObject });

                    // move the focus to the tree view
                    FocusManager.SetFocusedElement(FocusManager.GetFocusScope(DiskStatTree), DiskStatTree);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Starts the same scan request that SetFilter makes when a filter needs a scan.
        /// </summary>
        private void DiskStatListStats_Empty_AddClick(object sender, RoutedEventArgs e)
        {
            MainWindow.ThisMainWindow?.StartScan(null, false, false);
        }

        /// <summary>
        /// SelectionChanged bubbles up from nested selectors such as the data grids inside the
        /// tabs, so only events raised by TabControl_Content itself are handled. Each tab switch
        /// refreshes the new tab's data, the status bar and the history. Marking the event handled
        /// stops it from bubbling to outer handlers.
        /// </summary>
        private void TabControl_Content_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if ((e.Source is TabControl) && e.Source == TabControl_Content)
            {
                UpdateItemSource();
                MainWindow.ThisMainWindow?.UpdateStatusBar();
                FolderNavigation.Add(new FolderNavigation.NavigationHistory() { FileObject = SelectedFolder, TabItem = SelectedTab });
                e.Handled = true;
            }
        }

        private void StopAnalysis_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.ThisMainWindow?.CancelAnalysis();
        }

        /// <summary>
        /// The drive column of the file list follows the visibility of the volume tab. If that tab
        /// becomes hidden while selected, the Files tab is selected instead, so no hidden tab stays
        /// active.
        /// </summary>
        private void Tab_VolumeList_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            FileListControl.FileList_Drive.Visibility = Tab_VolumeList.Visibility;
            if (Tab_VolumeList.IsSelected && !Tab_VolumeList.IsVisible)
            {
                Tab_FileList.IsSelected = true;
            }
        }

        /// <summary>
        /// Data grid menu items take their target from the menu item's DataContext. A value that is
        /// not a FileObject becomes null, and Menu_Open ignores it.
        /// </summary>
        private void Menu_Open_OnClick(object sender, RoutedEventArgs e)
        {
            FileObject fileObject = ((MenuItem)sender).DataContext as FileObject;
            Menu_Open(fileObject, SelectedFolderSourceType.DataGrid);
        }

        private void Menu_Open_TreeMap_OnClick(object sender, RoutedEventArgs e)
        {
            Menu_Open(TreeMapControl.SelectedItem, SelectedFolderSourceType.TreeMap);
        }

        /// <summary>
        /// For folders the Files tab is selected before the folder, so the history entry written
        /// when the folder changes records the Files tab. Files are passed on and opened.
        /// </summary>
        private void Menu_Open(FileObject fileObject, SelectedFolderSourceType selectedFolderSource)
        {
            if (fileObject != null)
            {
                if (fileObject.IsFolder)
                {
                    SelectedTab = FolderNavigation.TabItemType.Files;
                }

                OpenFileOrFolderInList(fileObject, selectedFolderSource);
            }
        }

        /// <summary>
        /// Selection of the grid behind the current tab. It is null on tabs without a data grid,
        /// such as the file category, used space, disk statistics and tree map tabs.
        /// </summary>
        private FileObjectCollection SelectedItems
        {
            get
            {
                if (SelectedDataGrid != null)
                {
                    return SelectedDataGrid?.SelectedItemsClean;
                }

                return null;
            }
        }

        private void Menu_Edit_Properties_OnClick(object sender, RoutedEventArgs e)
        {
            Shell_Properties(SelectedItems);
        }

        /// <summary>
        /// The tree and tree map variants wrap their single selected item in a new collection,
        /// which stays empty when nothing is selected.
        /// </summary>
        private void Menu_Edit_Properties_TreeView_OnClick(object sender, RoutedEventArgs e)
        {
            FileObjectCollection fileObjects = new FileObjectCollection();
            if (DiskStatTree?.SelectedItem != null)
            {
                fileObjects.Add(DiskStatTree.SelectedItem);
            }

            Shell_Properties(fileObjects);
        }

        private void Menu_Edit_Properties_TreeMap_OnClick(object sender, RoutedEventArgs e)
        {
            FileObjectCollection fileObjects = new FileObjectCollection();
            if (TreeMapControl?.SelectedItem != null)
            {
                fileObjects.Add(TreeMapControl.SelectedItem);
            }

            Shell_Properties(fileObjects);
        }

        /// <summary>
        /// Expanding and collapsing act on the tree's selected item, not on the item the menu was
        /// built for.
        /// </summary>
        private void Menu_Expand_OnClick(object sender, RoutedEventArgs e)
        {
            DiskStatTree.IsSelectedItemExpanded = true;
        }

        private void Menu_Collapse_OnClick(object sender, RoutedEventArgs e)
        {
            DiskStatTree.IsSelectedItemExpanded = false;
        }

        /// <summary>
        /// Offered only for virtual root volumes, as built in GetContextMenuForTreeViewItem.
        /// </summary>
        private void Menu_Actions_RemoveAnalysis_OnClick(object sender, RoutedEventArgs e)
        {
            FileObject fileObject = ((MenuItem)sender).DataContext as FileObject;
            if (fileObject != null)
            {
                MainWindow.ThisMainWindow?.RemoveAnalyzedDrive(fileObject);
            }
        }

        private void Menu_Select_OnClick(object sender, RoutedEventArgs e)
        {
            FileObject fileObject = ((MenuItem)sender).DataContext as FileObject;
            Menu_Select(fileObject, true);
        }

        private void Menu_Select_TreeMap_OnClick(object sender, RoutedEventArgs e)
        {
            Menu_Select(TreeMapControl.SelectedItem, true);
        }

        /// <summary>
        /// Sets one item's mark and refreshes the status bar, as after every mark change in this
        /// control. A null item is ignored.
        /// </summary>
        private void Menu_Select(FileObject fileObject, bool value)
        {
            if (fileObject != null)
            {
                fileObject.Marked = value;
                MainWindow.ThisMainWindow?.UpdateStatusBar();
            }
        }

        /// <summary>
        /// Marks every selected row of the grid the context menu was opened on, found by walking up
        /// from the menu's placement target. Rows that are neither FileObject nor FileObjectType
        /// are skipped. The cast of menuItem.Parent expects the item to sit directly in a
        /// ContextMenu, as the builders below place it.
        /// </summary>
        private void Menu_SelectRange_OnClick(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem menuItem)
            {
                SortKeepingDataGrid dataGrid = GetParent<SortKeepingDataGrid>(((ContextMenu)menuItem.Parent).PlacementTarget);
                if (dataGrid != null)
                {
                    foreach (object item in dataGrid.SelectedItems)
                    {
                        if (item is FileObject)
                        {
                            ((FileObject)item).Marked = true;
                        }
                        else if (item is FileObjectType)
                        {
                            ((FileObjectType)item).Marked = true;
                        }
                    }

                    MainWindow.ThisMainWindow?.UpdateStatusBar();
                }
            }
        }

        private void Menu_Unselect_OnClick(object sender, RoutedEventArgs e)
        {
            FileObject fileObject = ((MenuItem)sender).DataContext as FileObject;
            Menu_Select(fileObject, false);
        }

        private void Menu_Unselect_TreeMap_OnClick(object sender, RoutedEventArgs e)
        {
            Menu_Select(TreeMapControl.SelectedItem, false);
        }

        /// <summary>
        /// Clears the mark on FileObject.Root only, then refreshes the status bar.
        /// </summary>
        private void Menu_BatchProcessing_UnMarkGlobally_OnClick(object sender, RoutedEventArgs e)
        {
            if (FileObject.Root != null)
            {
                FileObject.Root.Marked = false;
                MainWindow.ThisMainWindow?.UpdateStatusBar();
            }
        }

        /// <summary>
        /// Passes the marked files from FileObjectCollection.GetMarkedFiles(true) to Shell_Delete,
        /// which asks for confirmation when the user setting requires it.
        /// </summary>
        public void Menu_BatchProcessing_Delete_OnClick(object sender, RoutedEventArgs e)
        {
            Shell_Delete(FileObjectCollection.GetMarkedFiles(true));
        }

        /// <summary>
        /// These handlers call MarkAllDuplicates on the selected folder. Judged by the handler
        /// names, the first argument belongs to originals and the second to duplicates, and null is
        /// passed for the group a handler does not name.
        /// </summary>
        public void Menu_MarkAllOriginals_Click(object sender, RoutedEventArgs e)
        {
            SelectedFolder?.MarkAllDuplicates(true, null);
        }

        public void Menu_MarkAllDuplicates_Click(object sender, RoutedEventArgs e)
        {
            SelectedFolder?.MarkAllDuplicates(null, true);
        }

        public void Menu_MarkAllOriginalsAndDuplicates_Click(object sender, RoutedEventArgs e)
        {
            SelectedFolder?.MarkAllDuplicates(true, true);
        }

        public void Menu_UnMarkAllOriginalsAndDuplicates_Click(object sender, RoutedEventArgs e)
        {
            SelectedFolder?.MarkAllDuplicates(false, false);
        }

        /// <summary>
        /// Counterpart of Menu_SelectRange_OnClick that clears the marks of the selected rows.
        /// </summary>
        private void Menu_UnselectRange_OnClick(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem menuItem)
            {
                SortKeepingDataGrid dataGrid = GetParent<SortKeepingDataGrid>(((ContextMenu)menuItem.Parent).PlacementTarget);
                if (dataGrid != null)
                {
                    foreach (object item in dataGrid.SelectedItems)
                    {
                        if (item is FileObject)
                        {
                            ((FileObject)item).Marked = false;
                        }
                        else if (item is FileObjectType)
                        {
                            ((FileObjectType)item).Marked = false;
                        }
                    }

                    MainWindow.ThisMainWindow?.UpdateStatusBar();
                }
            }
        }

        private void Menu_Explore_OnClick(object sender, RoutedEventArgs e)
        {
            FileObject fileObject = ((MenuItem)sender).DataContext as FileObject;
            Menu_Explore(fileObject);
        }

        private void Menu_Explore_TreeMap_OnClick(object sender, RoutedEventArgs e)
        {
            Menu_Explore(TreeMapControl.SelectedItem);
        }

        /// <summary>
        /// Opens a file's containing folder, or a folder itself, through the shell; for a file
        /// C:\Data\a.txt the folder C:\Data is opened. A null item falls back to the selected
        /// folder. A null path or a folder that no longer exists opens nothing.
        /// </summary>
        private void Menu_Explore(FileObject fileObject)
        {
            if (fileObject == null)
            {
                fileObject = SelectedFolder;
            }

            if (fileObject != null)
            {
                string fullpath = fileObject.IsFile ? System.IO.Path.GetDirectoryName(fileObject.FullName) : fileObject.FullName;
                if (fullpath != null)
                {
                    if (AbstractOperations.DirectoryExists(fullpath))
                    {
                        // UseShellExecute makes the system open the folder path with its default
                        // handler; a folder path is not an executable that could be started
                        // directly.
                        System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(fullpath) { UseShellExecute = true });
                    }
                }
            }
        }

        /// <summary>
        /// Starts a scan of the clicked object through the main window; a null object does nothing.
        /// </summary>
        private void Menu_AnalyzeDrive_OnClick(object sender, RoutedEventArgs e)
        {
            FileObject fileObject = ((MenuItem)sender).DataContext as FileObject;
            if (fileObject != null)
            {
                MainWindow.ThisMainWindow?.StartScan(fileObject, false, false);
            }
        }

        private void Menu_LoadAnalysis_OnClick(object sender, RoutedEventArgs e)
        {
            MainWindow.ThisMainWindow?.LoadAnalysisFile();
        }

        /// <summary>
        /// Saving is offered only for analyzed folders. The menu builders also disable it for
        /// sub-roots, but this handler checks only IsFolderAnalyzed.
        /// </summary>
        private void Menu_SaveAnalysis_OnClick(object sender, RoutedEventArgs e)
        {
            FileObject fileObject = ((MenuItem)sender).DataContext as FileObject;
            if (fileObject?.IsFolderAnalyzed == true)
            {
                MainWindow.ThisMainWindow?.SaveAnalyzedDrive(fileObject);
            }
        }

        /// <summary>
        /// Turns on duplicate analysis for the selected folder and shows the duplicates tab.
        /// UpdateDataContext is called directly because the tab setter returns early when that tab
        /// is already selected, and then no SelectionChanged refresh would follow.
        /// </summary>
        public void FindDuplicates()
        {
            if (SelectedFolder != null)
            {
                SelectedFolder.AnalyzeDuplicates = true;
                SelectedTab = FolderNavigation.TabItemType.Duplicates;
                DuplicatesListControl.UpdateDataContext();
            }
        }


        /// <summary>
        /// Marks all the items within the context menu's data grid
        /// </summary>
        private void Menu_MarkAll_Click(object sender, RoutedEventArgs e)
        {
            // Ignored while the headers are being synced, like the header check box handlers.
            if (!IsDataGridMarkAllHeadersUpdating)
            {
                if (sender is MenuItem menuItem)
                {
                    SortKeepingDataGrid dataGrid = GetParent<SortKeepingDataGrid>(((ContextMenu)menuItem.Parent).PlacementTarget);
                    MarkAll(dataGrid, true);
                    MainWindow.ThisMainWindow?.UpdateStatusBar();
                }
            }
        }

        private void Menu_UnMarkAll_Click(object sender, RoutedEventArgs e)
        {
            if (!IsDataGridMarkAllHeadersUpdating)
            {
                if (sender is MenuItem menuItem)
                {
                    SortKeepingDataGrid dataGrid = GetParent<SortKeepingDataGrid>(((ContextMenu)menuItem.Parent).PlacementTarget);
                    MarkAll(dataGrid, false);
                    MainWindow.ThisMainWindow?.UpdateStatusBar();
                }
            }
        }

        private List<FileObject> GetContextMenuItems(object sender, MouseButtonEventArgs e)
        {
            if (sender is not DataGridRow dataGridRow)
            {
                return null;
            }

            DataGrid dataGrid = GetParent<DataGrid>((DependencyObject)e.OriginalSource);
            if (dataGrid == null)
            {
                return null;
            }

            dataGrid.SelectedItems.Add(dataGridRow);
            List<FileObject> fileObjectSelected = new List<FileObject> { (FileObject)dataGridRow.DataContext };

            foreach (FileObject fileObject in FileListControl.DataGrid.SelectedItems)
            {
                if (!fileObjectSelected.Contains(fileObject))
                {
                    fileObjectSelected.Add(fileObject);
                }
            }

            return fileObjectSelected;
        }

        /// <summary>
        /// Walks visual parents until it reaches a T and returns it, or returns null after passing
        /// the root; an element that already is a T is returned as is. VisualTreeHelper.GetParent
        /// needs a Visual or Visual3D, so the start must be one of these or null.
        /// </summary>
        private T GetParent<T>(DependencyObject d)
            where T : class
        {
            while (d != null && !(d is T))
            {
                d = VisualTreeHelper.GetParent(d);
            }

            return d as T;
        }

        /// <summary>
        /// Data grid variants act on the current tab's grid selection, which is null on tabs
        /// without a grid; each Shell_ method returns at once on null.
        /// </summary>
        private void Menu_ShellDelete_OnClick(object sender, RoutedEventArgs e)
        {
            Shell_Delete(SelectedItems);
        }

        private void Menu_ShellDelete_TreeMap_OnClick(object sender, RoutedEventArgs e)
        {
            FileObjectCollection fileObjects = new FileObjectCollection();
            if (TreeMapControl?.SelectedItem != null)
            {
                fileObjects.Add(TreeMapControl.SelectedItem);
            }

            Shell_Delete(fileObjects);
        }

        private void Menu_ShellCopy_OnClick(object sender, RoutedEventArgs e)
        {
            Shell_Copy(SelectedItems);
        }

        private void Menu_ShellCopy_TreeMap_OnClick(object sender, RoutedEventArgs e)
        {
            FileObjectCollection fileObjects = new FileObjectCollection();
            if (TreeMapControl?.SelectedItem != null)
            {
                fileObjects.Add(TreeMapControl.SelectedItem);
            }

            Shell_Copy(fileObjects);
        }

        private void Menu_ShellCut_OnClick(object sender, RoutedEventArgs e)
        {
            Shell_Cut(SelectedItems);
        }

        private void Menu_ShellCut_TreeMap_OnClick(object sender, RoutedEventArgs e)
        {
            FileObjectCollection fileObjects = new FileObjectCollection();
            if (TreeMapControl?.SelectedItem != null)
            {
                fileObjects.Add(TreeMapControl.SelectedItem);
            }

            Shell_Cut(fileObjects);
        }

        private void Menu_ShellCut_TreeView_OnClick(object sender, RoutedEventArgs e)
        {
            FileObjectCollection fileObjects = new FileObjectCollection();
            if (DiskStatTree?.SelectedItem != null)
            {
                fileObjects.Add(DiskStatTree.SelectedItem);
            }

            Shell_Cut(fileObjects);
        }

        /// <summary>
        /// Paste handlers for the grid and the tree both paste into the selected folder.
        /// </summary>
        private void Menu_ShellPaste_OnClick(object sender, RoutedEventArgs e)
        {
            Shell_Paste();
        }

        private void Menu_ShellDelete_TreeView_OnClick(object sender, RoutedEventArgs e)
        {
            FileObjectCollection fileObjects = new FileObjectCollection();
            if (DiskStatTree?.SelectedItem != null)
            {
                fileObjects.Add(DiskStatTree.SelectedItem);
            }

            Shell_Delete(fileObjects);
        }

        private void Menu_ShellCopy_TreeView_OnClick(object sender, RoutedEventArgs e)
        {
            FileObjectCollection fileObjects = new FileObjectCollection();
            if (DiskStatTree?.SelectedItem != null)
            {
                fileObjects.Add(DiskStatTree.SelectedItem);
            }

            Shell_Copy(fileObjects);
        }

        private void Menu_ShellPaste_TreeView_OnClick(object sender, RoutedEventArgs e)
        {
            Shell_Paste();
        }

        /// <summary>
        /// Both new folder handlers create the folder inside the selected folder, whatever item the
        /// menu was opened on.
        /// </summary>
        private void Menu_Edit_NewFolder_OnClick(object sender, RoutedEventArgs e)
        {
            Shell_NewFolder();
        }

        private void Menu_Edit_NewFolder_TreeView_OnClick(object sender, RoutedEventArgs e)
        {
            Shell_NewFolder();
        }

        /// <summary>
        /// Renames the first selected row of the current tab's grid. The null-conditional index
        /// gives null when the tab has no grid, and Shell_Rename ignores null.
        /// </summary>
        private void Menu_Edit_Rename_OnClick(object sender, RoutedEventArgs e)
        {
            Shell_Rename(SelectedItems?[0]);
        }

        private void Menu_Edit_Rename_TreeView_OnClick(object sender, RoutedEventArgs e)
        {
            Shell_Rename(DiskStatTree.SelectedItem);
        }

        private void Menu_Edit_Rename_TreeMap_OnClick(object sender, RoutedEventArgs e)
        {
            Shell_Rename(TreeMapControl.SelectedItem);
        }

        /// <summary>
        /// Builds a row's context menu on right button up. The row is selected first so it is part
        /// of the grid's selection, then the clicked item goes first in the collection and the
        /// other selected items follow without duplicates, because GetContextMenu builds the menu
        /// from the first element. With rows X and Y selected and a click on Y, the collection is Y
        /// then X. File type rows use FileObjectTypeCollection and all other menu types
        /// FileObjectCollection, matching the casts in GetContextMenu.
        /// </summary>
        public void DataGridRow_MouseRightButtonUp(DataGrid dataGrid, ContextMenuType contextMenuType, object sender, MouseButtonEventArgs e)
        {
            DataGridRow dataGridRow = sender as DataGridRow;

            if (dataGrid == null || dataGridRow == null)
            {
                return;
            }

            dataGridRow.IsSelected = true;
            if (contextMenuType == ContextMenuType.DataGridRow_FileTypeStats)
            {
                FileObjectTypeCollection fileObjectsSelected = new FileObjectTypeCollection() { (FileObjectType)dataGridRow.DataContext };
                foreach (FileObjectType fileObject in dataGrid.SelectedItems)
                {
                    if (!fileObjectsSelected.Contains(fileObject))
                    {
                        fileObjectsSelected.Add(fileObject);
                    }
                }

                if (fileObjectsSelected.Count > 0)
                {
                    dataGridRow.ContextMenu = GetContextMenu(contextMenuType, fileObjectsSelected);
                }
            }
            else
            {
                FileObjectCollection fileObjects = new FileObjectCollection() { (FileObject)dataGridRow.DataContext };
                foreach (FileObject fileObject in dataGrid.SelectedItems)
                {
                    if (!fileObjects.Contains(fileObject))
                    {
                        fileObjects.Add(fileObject);
                    }
                }

                if (fileObjects.Count > 0)
                {
                    dataGridRow.ContextMenu = GetContextMenu(contextMenuType, fileObjects);
                }
            }
        }

        /// <summary>
        /// Builds the menu for a grid's background. Like row menus, it is rebuilt on each right
        /// click so that enabled states and optional entries match the state at that moment.
        /// </summary>
        public void DataGrid_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (sender is not DataGrid dataGrid)
            {
                return;
            }

            dataGrid.ContextMenu = GetContextMenu(ContextMenuType.DataGrid, null);
        }

        /// <summary>
        /// Menu for the grid's empty area: explore, mark and unmark all, a global unmark shown only
        /// while some item is marked, paste, and new folder when the selected folder allows it.
        /// Explore has no icon here, and when the menu item's DataContext is not a FileObject,
        /// Menu_Explore falls back to the selected folder.
        /// </summary>
        private ContextMenu GetContextMenuForDataGrid()
        {
            var contextMenu = new ContextMenu();

            contextMenu.Items.Add(CreateMenuItem(Properties.Resources.Menu_Explore, null, Menu_Explore_OnClick));
            contextMenu.Items.Add(new Separator());
            contextMenu.Items.Add(CreateMenuItem(Properties.Resources.Menu_MarkAll, "CmdMarkAllPath", Menu_MarkAll_Click));
            contextMenu.Items.Add(CreateMenuItem(Properties.Resources.Menu_UnMarkAll, "CmdRemoveSelectionPath", Menu_UnMarkAll_Click, FileObject.IsAnyItemMarked));

            if (FileObject.IsAnyItemMarked)
            {
                contextMenu.Items.Add(CreateMenuItem(Properties.Resources.Menu_BatchProcessing_UnMarkGlobally, "CmdRemoveSelectionPath", Menu_BatchProcessing_UnMarkGlobally_OnClick));
            }

            contextMenu.Items.Add(new Separator());
            contextMenu.Items.Add(CreateMenuItem(Properties.Resources.Menu_Paste, "CmdPastePath", Menu_ShellPaste_OnClick, IsPasteAllowed));
            if (SelectedFolder?.IsNewFolderAllowed == true)
            {
                contextMenu.Items.Add(CreateMenuItem(Properties.Resources.Menu_Edit_NewFolder, "CreateFolderPath", Menu_Edit_NewFolder_OnClick));
            }

            return contextMenu;
        }

        /// <summary>
        /// Menu for a file row, with entries that depend on the first item only. Marked is a
        /// nullable bool: != true shows Select for false and null, and != false shows Unselect for
        /// true and null, so a null mark or a null item shows both entries.
        /// </summary>
        private ContextMenu GetContextMenuForDataGridRow(FileObject fileObject)
        {
            var contextMenu = new ContextMenu();
            contextMenu.Items.Add(CreateMenuItem(Properties.Resources.Menu_Open, "MenuImportPath", Menu_Open_OnClick));
            contextMenu.Items.Add(CreateMenuItem(Properties.Resources.Menu_Explore, "ExplorerPath", Menu_Explore_OnClick));
            contextMenu.Items.Add(new Separator());
            contextMenu.Items.Add(CreateMenuItem(Properties.Resources.Menu_Actions_AnalyzeObject, "AnalyzeDiskPath", Menu_AnalyzeDrive_OnClick));
            contextMenu.Items.Add(new Separator());
            contextMenu.Items.Add(CreateMenuItem(Properties.Resources.Menu_File_LoadAnalysis, "LoadDiskAnalysisPath", Menu_LoadAnalysis_OnClick));
            // Save is enabled only when the item is not a sub-root and is analyzed. For a null
            // item both comparisons are false, so the entry stays disabled.
            contextMenu.Items.Add(CreateMenuItem(Properties.Resources.Menu_File_SaveAnalysis, "MenuExportPath", Menu_SaveAnalysis_OnClick, (fileObject?.IsSubRoot == false && fileObject?.IsFolderAnalyzed == true)));
            contextMenu.Items.Add(new Separator());

            if (fileObject?.Marked != true)
            {
                contextMenu.Items.Add(CreateMenuItem(Properties.Resources.Menu_Select, "SelectPath", Menu_SelectRange_OnClick));
            }

            if (fileObject?.Marked != false)
            {
                contextMenu.Items.Add(CreateMenuItem(Properties.Resources.Menu_Unselect, "SelectPath", Menu_UnselectRange_OnClick));
            }

            contextMenu.Items.Add(CreateMenuItem(Properties.Resources.Menu_MarkAll, "CmdMarkAllPath", Menu_MarkAll_Click));
            contextMenu.Items.Add(CreateMenuItem(Properties.Resources.Menu_UnMarkAll, "CmdRemoveSelectionPath", Menu_UnMarkAll_Click, FileObject.IsAnyItemMarked));
            if (FileObject.IsAnyItemMarked)
            {
                contextMenu.Items.Add(CreateMenuItem(Properties.Resources.Menu_BatchProcessing_UnMarkGlobally, "CmdRemoveSelectionPath", Menu_BatchProcessing_UnMarkGlobally_OnClick));
            }

            contextMenu.Items.Add(new Separator());
            // Copy, cut and delete are enabled from the grid selection as a whole, not from this
            // item: any selected volume, sub-root or root disables them.
            contextMenu.Items.Add(CreateMenuItem(Properties.Resources.Menu_Copy, "CmdCopyPath", Menu_ShellCopy_OnClick, IsAnyFileOrFolderSelectedInDataGrid));
            contextMenu.Items.Add(CreateMenuItem(Properties.Resources.Menu_Cut, "CmdCutPath", Menu_ShellCut_OnClick, IsAnyFileOrFolderSelectedInDataGrid));
            contextMenu.Items.Add(CreateMenuItem(Properties.Resources.Menu_Paste, "CmdPastePath", Menu_ShellPaste_OnClick, IsPasteAllowed));
            contextMenu.Items.Add(new Separator());
            contextMenu.Items.Add(CreateMenuItem(Properties.Resources.Menu_Edit_Delete, "CmdDeletePath", Menu_ShellDelete_OnClick, IsAnyFileOrFolderSelectedInDataGrid));
            if (fileObject?.IsRenameAllowed == true)
            {
                contextMenu.Items.Add(CreateMenuItem(Properties.Resources.Menu_Edit_Rename, "RenamePath", Menu_Edit_Rename_OnClick));
            }

            if (fileObject?.IsNewFolderAllowed == true)
            {
                contextMenu.Items.Add(CreateMenuItem(Properties.Resources.Menu_Edit_NewFolder, "CreateFolderPath", Menu_Edit_NewFolder_OnClick));
            }

            if (fileObject?.IsPropertiesAllowed == true)
            {
                contextMenu.Items.Add(new Separator());
                contextMenu.Items.Add(CreateMenuItem(Properties.Resources.Menu_Edit_Properties, "PropertiesPath", Menu_Edit_Properties_OnClick));
            }

            return contextMenu;
        }

        /// <summary>
        /// File type rows offer only mark entries. Unmark all is enabled from the item's own
        /// IsAnyItemMarked, while the global unmark appears when any file object is marked.
        /// </summary>
        private ContextMenu GetContextMenuForDataGridRow_FileTypeStats(FileObjectType item)
        {
            var contextMenu = new ContextMenu();
            if (item?.Marked != true)
            {
                contextMenu.Items.Add(CreateMenuItem(Properties.Resources.Menu_Select, "SelectPath", Menu_SelectRange_OnClick));
            }

            if (item?.Marked != false)
            {
                contextMenu.Items.Add(CreateMenuItem(Properties.Resources.Menu_Unselect, "SelectPath", Menu_UnselectRange_OnClick));
            }

            contextMenu.Items.Add(CreateMenuItem(Properties.Resources.Menu_MarkAll, "CmdMarkAllPath", Menu_MarkAll_Click));
            contextMenu.Items.Add(CreateMenuItem(Properties.Resources.Menu_UnMarkAll, "CmdRemoveSelectionPath", Menu_UnMarkAll_Click, item?.IsAnyItemMarked == true));
            if (FileObject.IsAnyItemMarked)
            {
                contextMenu.Items.Add(CreateMenuItem(Properties.Resources.Menu_BatchProcessing_UnMarkGlobally, "CmdRemoveSelectionPath", Menu_BatchProcessing_UnMarkGlobally_OnClick));
            }

            return contextMenu;
        }

        /// <summary>
        /// Filtered rows get the file row menu without the scan, analysis, paste and new folder
        /// entries.
        /// </summary>
        private ContextMenu GetContextMenuForDataGridRow_FilteredFiles(FileObject fileObject)
        {
            var contextMenu = new ContextMenu();
            contextMenu.Items.Add(CreateMenuItem(Properties.Resources.Menu_Open, "MenuImportPath", Menu_Open_OnClick));
            contextMenu.Items.Add(CreateMenuItem(Properties.Resources.Menu_Explore, null, Menu_Explore_OnClick));
            contextMenu.Items.Add(new Separator());

            if (fileObject?.Marked != true)
            {
                contextMenu.Items.Add(CreateMenuItem(Properties.Resources.Menu_Select, null, Menu_SelectRange_OnClick));
            }

            if (fileObject?.Marked != false)
            {
                contextMenu.Items.Add(CreateMenuItem(Properties.Resources.Menu_Unselect, null, Menu_UnselectRange_OnClick));
            }

            contextMenu.Items.Add(CreateMenuItem(Properties.Resources.Menu_MarkAll, "CmdMarkAllPath", Menu_MarkAll_Click));
            contextMenu.Items.Add(CreateMenuItem(Properties.Resources.Menu_UnMarkAll, "CmdRemoveSelectionPath", Menu_UnMarkAll_Click, FileObject.IsAnyItemMarked));
            if (FileObject.IsAnyItemMarked)
            {
                contextMenu.Items.Add(CreateMenuItem(Properties.Resources.Menu_BatchProcessing_UnMarkGlobally, "CmdRemoveSelectionPath", Menu_BatchProcessing_UnMarkGlobally_OnClick));
            }

            contextMenu.Items.Add(new Separator());
            contextMenu.Items.Add(CreateMenuItem(Properties.Resources.Menu_Copy, "CmdCopyPath", Menu_ShellCopy_OnClick, IsAnyFileOrFolderSelectedInDataGrid));
            contextMenu.Items.Add(CreateMenuItem(Properties.Resources.Menu_Cut, "CmdCopyPath", Menu_ShellCut_OnClick, IsAnyFileOrFolderSelectedInDataGrid));
            contextMenu.Items.Add(new Separator());
            contextMenu.Items.Add(CreateMenuItem(Properties.Resources.Menu_Edit_Delete, "CmdDeletePath", Menu_ShellDelete_OnClick, IsAnyFileOrFolderSelectedInDataGrid));
            if (fileObject?.IsRenameAllowed == true)
            {
                contextMenu.Items.Add(CreateMenuItem(Properties.Resources.Menu_Edit_Rename, "RenamePath", Menu_Edit_Rename_OnClick));
            }

            if (fileObject?.IsPropertiesAllowed == true)
            {
                contextMenu.Items.Add(new Separator());
                contextMenu.Items.Add(CreateMenuItem(Properties.Resources.Menu_Edit_Properties, "PropertiesPath", Menu_Edit_Properties_OnClick));
            }

            return contextMenu;
        }

        /// <summary>
        /// Duplicate rows send mark all and unmark all to MarkAllDuplicates on the selected folder
        /// instead of the grid's rows, add entries that mark only duplicates or only originals, and
        /// offer batch deletion of marked files while any item is marked.
        /// </summary>
        private ContextMenu GetContextMenuForDataGridRow_Duplicates(FileObject fileObject)
        {
            var contextMenu = new ContextMenu();
            contextMenu.Items.Add(CreateMenuItem(Properties.Resources.Menu_Open, "MenuImportPath", Menu_Open_OnClick));
            contextMenu.Items.Add(CreateMenuItem(Properties.Resources.Menu_Explore, null, Menu_Explore_OnClick));
            contextMenu.Items.Add(new Separator());

            if (fileObject?.Marked != true)
            {
                contextMenu.Items.Add(CreateMenuItem(Properties.Resources.Menu_Select, null, Menu_SelectRange_OnClick));
            }

            if (fileObject?.Marked != false)
            {
                contextMenu.Items.Add(CreateMenuItem(Properties.Resources.Menu_Unselect, null, Menu_UnselectRange_OnClick));
            }

            contextMenu.Items.Add(CreateMenuItem(Properties.Resources.Menu_MarkAll, "CmdMarkAllPath", Menu_MarkAllOriginalsAndDuplicates_Click));
            contextMenu.Items.Add(CreateMenuItem(Properties.Resources.Menu_UnMarkAll, "CmdRemoveSelectionPath", Menu_UnMarkAllOriginalsAndDuplicates_Click, FileObject.IsAnyItemMarked));
            if (FileObject.IsAnyItemMarked)
            {
                contextMenu.Items.Add(CreateMenuItem(Properties.Resources.Menu_BatchProcessing_UnMarkGlobally, "CmdRemoveSelectionPath", Menu_BatchProcessing_UnMarkGlobally_OnClick));
            }

            contextMenu.Items.Add(new Separator());
            contextMenu.Items.Add(CreateMenuItem(Properties.Resources.Menu_BatchProcessing_MarkAllDuplicateFiles, "CmdSelectDuplicatesPath", Menu_MarkAllDuplicates_Click));
            contextMenu.Items.Add(CreateMenuItem(Properties.Resources.Menu_BatchProcessing_MarkAllOriginalFiles, "CmdSelectOriginalsPath", Menu_MarkAllOriginals_Click));

            if (FileObject.IsAnyItemMarked)
            {
                contextMenu.Items.Add(new Separator());
                contextMenu.Items.Add(CreateMenuItem(Properties.Resources.Menu_BatchProcessing_Delete, "CmdDeletePath", Menu_BatchProcessing_Delete_OnClick));
            }

            if (fileObject?.IsPropertiesAllowed == true)
            {
                contextMenu.Items.Add(new Separator());
                contextMenu.Items.Add(CreateMenuItem(Properties.Resources.Menu_Edit_Properties, "PropertiesPath", Menu_Edit_Properties_OnClick));
            }

            return contextMenu;
        }

        /// <summary>
        /// Menu for a tree node. IsExpanded decides between Collapse and Expand, and a null item
        /// shows neither. Its copy, cut, paste, delete, rename, new folder and properties entries
        /// call the TreeView handlers, which act on the tree's selected item.
        /// </summary>
        public ContextMenu GetContextMenuForTreeViewItem(FileObject fileObject)
        {
            var contextMenu = new ContextMenu();
            if (fileObject?.IsExpanded == true)
            {
                contextMenu.Items.Add(CreateMenuItem(Properties.Resources.Menu_Collapse, "CollapsePath", Menu_Collapse_OnClick));
            }

            if (fileObject?.IsExpanded == false)
            {
                contextMenu.Items.Add(CreateMenuItem(Properties.Resources.Menu_Expand, "ExpandPath", Menu_Expand_OnClick));
            }

            contextMenu.Items.Add(new Separator());

            contextMenu.Items.Add(CreateMenuItem(Properties.Resources.Menu_Open, "MenuImportPath", Menu_Open_OnClick));
            contextMenu.Items.Add(CreateMenuItem(Properties.Resources.Menu_Explore, "ExplorerPath", Menu_Explore_OnClick));
            contextMenu.Items.Add(new Separator());
            contextMenu.Items.Add(CreateMenuItem(Properties.Resources.Menu_Actions_AnalyzeObject, "AnalyzeDiskPath", Menu_AnalyzeDrive_OnClick));
            contextMenu.Items.Add(new Separator());
            contextMenu.Items.Add(CreateMenuItem(Properties.Resources.Menu_File_LoadAnalysis, "LoadDiskAnalysisPath", Menu_LoadAnalysis_OnClick));
            contextMenu.Items.Add(CreateMenuItem(Properties.Resources.Menu_File_SaveAnalysis, "MenuExportPath", Menu_SaveAnalysis_OnClick, (fileObject?.IsSubRoot == false && fileObject?.IsFolderAnalyzed == true)));
            if (fileObject?.IsVirtualAndRootVolume == true)
            {
                contextMenu.Items.Add(CreateMenuItem(Properties.Resources.Menu_Actions_RemoveAnalysis, null, Menu_Actions_RemoveAnalysis_OnClick));
            }

            contextMenu.Items.Add(new Separator());
            if (fileObject?.Marked != true)
            {
                contextMenu.Items.Add(CreateMenuItem(Properties.Resources.Menu_Select, "SelectPath", Menu_Select_OnClick));
            }

            if (fileObject?.Marked != false)
            {
                contextMenu.Items.Add(CreateMenuItem(Properties.Resources.Menu_Unselect, "SelectPath", Menu_Unselect_OnClick));
            }

            if (FileObject.IsAnyItemMarked)
            {
                contextMenu.Items.Add(CreateMenuItem(Properties.Resources.Menu_BatchProcessing_UnMarkGlobally, "CmdRemoveSelectionPath", Menu_BatchProcessing_UnMarkGlobally_OnClick));
            }

            contextMenu.Items.Add(new Separator());
            // Copy and cut are enabled by IsAnyFileOrFolderSelectedInDataGrid, paste by
            // IsPasteAllowed and delete by FileObject.IsAnyItemMarked.
            contextMenu.Items.Add(CreateMenuItem(Properties.Resources.Menu_Copy, "CmdCopyPath", Menu_ShellCopy_TreeView_OnClick, IsAnyFileOrFolderSelectedInDataGrid));
            contextMenu.Items.Add(CreateMenuItem(Properties.Resources.Menu_Cut, "CmdCutPath", Menu_ShellCut_TreeView_OnClick, IsAnyFileOrFolderSelectedInDataGrid));
            contextMenu.Items.Add(CreateMenuItem(Properties.Resources.Menu_Paste, "CmdPastePath", Menu_ShellPaste_TreeView_OnClick, IsPasteAllowed));
            contextMenu.Items.Add(new Separator());
            contextMenu.Items.Add(CreateMenuItem(Properties.Resources.Menu_Edit_Delete, "CmdDeletePath", Menu_ShellDelete_TreeView_OnClick, FileObject.IsAnyItemMarked));
            if (fileObject?.IsRenameAllowed == true)
            {
                contextMenu.Items.Add(CreateMenuItem(Properties.Resources.Menu_Edit_Rename, "RenamePath", Menu_Edit_Rename_TreeView_OnClick));
            }

            if (fileObject?.IsNewFolderAllowed == true)
            {
                contextMenu.Items.Add(CreateMenuItem(Properties.Resources.Menu_Edit_NewFolder, "CreateFolderPath", Menu_Edit_NewFolder_TreeView_OnClick));
            }

            if (fileObject?.IsPropertiesAllowed == true)
            {
                contextMenu.Items.Add(new Separator());
                contextMenu.Items.Add(CreateMenuItem(Properties.Resources.Menu_Edit_Properties, "PropertiesPath", Menu_Edit_Properties_TreeView_OnClick));
            }

            return contextMenu;
        }

        /// <summary>
        /// Menu for a tree map item. Its handlers read TreeMapControl.SelectedItem again when
        /// clicked instead of using the argument. Copy and cut get no enabled argument and stay
        /// enabled, delete is enabled only for an item that is neither volume, sub-root nor root,
        /// and no paste or new folder entries are offered.
        /// </summary>
        private ContextMenu GetContextMenuForTreeMapItem(FileObject fileObject)
        {
            var contextMenu = new ContextMenu();
            contextMenu.Items.Add(CreateMenuItem(Properties.Resources.Menu_Open, "MenuImportPath", Menu_Open_TreeMap_OnClick));
            contextMenu.Items.Add(CreateMenuItem(Properties.Resources.Menu_Explore, "ExplorerPath", Menu_Explore_TreeMap_OnClick));
            contextMenu.Items.Add(new Separator());

            if (fileObject?.Marked != true)
            {
                contextMenu.Items.Add(CreateMenuItem(Properties.Resources.Menu_Select, "SelectPath", Menu_Select_TreeMap_OnClick));
            }

            if (fileObject?.Marked != false)
            {
                contextMenu.Items.Add(CreateMenuItem(Properties.Resources.Menu_Unselect, "SelectPath", Menu_Unselect_TreeMap_OnClick));
            }

            if (FileObject.IsAnyItemMarked)
            {
                contextMenu.Items.Add(CreateMenuItem(Properties.Resources.Menu_BatchProcessing_UnMarkGlobally, "CmdRemoveSelectionPath", Menu_BatchProcessing_UnMarkGlobally_OnClick));
            }

            contextMenu.Items.Add(new Separator());
            contextMenu.Items.Add(CreateMenuItem(Properties.Resources.Menu_Copy, "CmdCopyPath", Menu_ShellCopy_TreeMap_OnClick));
            contextMenu.Items.Add(CreateMenuItem(Properties.Resources.Menu_Cut, "CmdCutPath", Menu_ShellCut_TreeMap_OnClick));
            contextMenu.Items.Add(new Separator());
            contextMenu.Items.Add(CreateMenuItem(Properties.Resources.Menu_Edit_Delete, "CmdDeletePath", Menu_ShellDelete_TreeMap_OnClick, fileObject != null && !fileObject.IsVolumeOrSubRoot && !fileObject.IsRoot));
            if (fileObject?.IsRenameAllowed == true)
            {
                contextMenu.Items.Add(CreateMenuItem(Properties.Resources.Menu_Edit_Rename, "RenamePath", Menu_Edit_Rename_TreeMap_OnClick));
            }

            if (fileObject?.IsPropertiesAllowed == true)
            {
                contextMenu.Items.Add(new Separator());
                contextMenu.Items.Add(CreateMenuItem(Properties.Resources.Menu_Edit_Properties, "PropertiesPath", Menu_Edit_Properties_TreeMap_OnClick));
            }

            return contextMenu;
        }

        /// <summary>
        /// The DataGrid type ignores the collection. Other types need a non-null collection of the
        /// type their case casts to, FileObjectTypeCollection for file type rows and
        /// FileObjectCollection otherwise, and use its first element. A null collection or an
        /// unhandled type returns null, which leaves a row with no menu when assigned.
        /// </summary>
        public ContextMenu GetContextMenu(ContextMenuType contextMenuType, IEnumerable fileObjects)
        {
            if (contextMenuType == ContextMenuType.DataGrid)
            {
                return GetContextMenuForDataGrid();
            }

            if (fileObjects != null)
            {
                switch (contextMenuType)
                {
                    case ContextMenuType.DataGridRow:
                        return GetContextMenuForDataGridRow(((FileObjectCollection)fileObjects)[0]);
                    case ContextMenuType.DataGridRow_FilteredFiles:
                        return GetContextMenuForDataGridRow_FilteredFiles(((FileObjectCollection)fileObjects)[0]);
                    case ContextMenuType.DataGridRow_FileTypeStats:
                        return GetContextMenuForDataGridRow_FileTypeStats(((FileObjectTypeCollection)fileObjects)[0]);
                    case ContextMenuType.DataGridRow_Duplicates:
                        return GetContextMenuForDataGridRow_Duplicates(((FileObjectCollection)fileObjects)[0]);
                    case ContextMenuType.TreeView:
                        return GetContextMenuForTreeViewItem(((FileObjectCollection)fileObjects)[0]);
                    case ContextMenuType.TreeMap:
                        return GetContextMenuForTreeMapItem(((FileObjectCollection)fileObjects)[0]);
                }
            }

            return null;
        }

        /// <summary>
        /// Creates one menu entry. The icon key is looked up with FindResource, which throws when
        /// the key is missing, and the icon is shown at 16 by 16. Passing enabled as null keeps the
        /// default enabled state, while true or false sets it. The handler is attached through its
        /// Invoke method.
        /// </summary>
        private MenuItem CreateMenuItem(string header, string iconPath, RoutedEventHandler routedEventHandler, bool? enabled = null)
        {
            MenuItem menuItem = new MenuItem() { Header = header };

            if (iconPath != null)
            {
                menuItem.Icon = new ContentControl()
                {
                    ContentTemplate = (DataTemplate)FindResource(iconPath),
                    Width = 16,
                    Height = 16
                };
            }

            if (enabled != null)
            {
                menuItem.IsEnabled = enabled == true;
            }

            menuItem.Click += routedEventHandler.Invoke;
            return menuItem;
        }

        /// <summary>
        /// Keyboard shortcuts for a list or tree: Space toggles marks, Delete deletes, F2 renames
        /// the first item, F5 refreshes the drives, and Ctrl+C, Ctrl+X and Ctrl+V copy, cut and
        /// paste. The Ctrl checks compare the modifiers for equality, so Ctrl+Shift+C is not
        /// handled. Handled keys set e.Handled so the control does not process them as well; other
        /// keys pass through.
        /// </summary>
        public void HandlePreviewKeyDown(FileObjectCollection fileObjects, KeyEventArgs e)
        {
            if (e.Key == Key.Space)
            {
                Shell_Mark(fileObjects);
                e.Handled = true;
            }
            else if (e.Key == Key.Delete)
            {
                Shell_Delete(fileObjects);
                e.Handled = true;
            }
            else if (e.Key == Key.F2)
            {
                Shell_Rename(fileObjects?.FirstOrDefault());
                e.Handled = true;
            }
            else if (e.Key == Key.F5)
            {
                MainWindow.ThisMainWindow?.UpdateDrives();
                e.Handled = true;
            }
            else if (e.Key == Key.C && e.KeyboardDevice.Modifiers == ModifierKeys.Control)
            {
                Shell_Copy(fileObjects);
                e.Handled = true;
            }
            else if (e.Key == Key.X && e.KeyboardDevice.Modifiers == ModifierKeys.Control)
            {
                Shell_Cut(fileObjects);
                e.Handled = true;
            }
            else if (e.Key == Key.V && e.KeyboardDevice.Modifiers == ModifierKeys.Control)
            {
                Shell_Paste();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Header check box of a grid: marks every item of the grid it sits in, unless
        /// UpdateDataGridMarkAllHeaders is syncing the box.
        /// </summary>
        private void MarkedHeader_Checked(object sender, RoutedEventArgs e)
        {
            if (!IsDataGridMarkAllHeadersUpdating)
            {
                SortKeepingDataGrid dataGrid = GetParent<SortKeepingDataGrid>((DependencyObject)e.OriginalSource);
                MarkAll(dataGrid, true);
            }
        }

        private void MarkedHeader_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!IsDataGridMarkAllHeadersUpdating)
            {
                SortKeepingDataGrid dataGrid = GetParent<SortKeepingDataGrid>((DependencyObject)e.OriginalSource);
                MarkAll(dataGrid, false);
            }
        }

        /// <summary>
        /// Marks or unmarks every item in the grid's Items, which hold the rows of its current
        /// view, under a wait cursor. The element must be a SortKeepingDataGrid or null, since any
        /// other type makes the cast throw. For file type rows the type's own mark is set and
        /// FileObjectType.MarkAll is also called with the selected folder.
        /// </summary>
        public void MarkAll(FrameworkElement frameworkElement, bool value)
        {
            if (frameworkElement != null)
            {
                using (new WaitCursor())
                {
                    foreach (object item in ((SortKeepingDataGrid)frameworkElement).Items)
                    {
                        if (item is FileObject)
                        {
                            ((FileObject)item).Marked = value;
                        }
                        else if (item is FileObjectType)
                        {
                            ((FileObjectType)item).Marked = value;
                            ((FileObjectType)item).MarkAll(SelectedFolder, value);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Refreshes the status bar after a row's check box is clicked, as after every mark change
        /// in this control.
        /// </summary>
        private void SelectedCheckBox_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.ThisMainWindow?.UpdateStatusBar();
        }

        private void Init_FilterOptionsControl()
        {
            // Reads the widths from the main window's content control; without a main window an
            // Auto width is used for both.
            FilterOptionsControlColumnWidth = MainWindow.ThisMainWindow?.DiskStatContent.FilterOptionsControlColumn.Width ?? new GridLength(0, GridUnitType.Auto);
            FilterOptionsControlGridSplitterColumnWidth = MainWindow.ThisMainWindow?.DiskStatContent.FilterOptionsControlGridSplitterColumn.Width ?? new GridLength(0, GridUnitType.Auto);
        }

        public bool IsFilterOptionsControlVisible
        {
            get
            {
                return FilterOptionsControl?.IsVisible == true;
            }
        }

        /// <summary>
        /// Showing restores the saved widths and takes the minimum width from the
        /// FilterControlMinWidth application resource, which must be a double. Hiding saves the
        /// current widths first so a dragged width comes back later. Visibility is set on every
        /// call, but widths change only when the visible state actually flips.
        /// </summary>
        public void ShowFilterOptionsControl(bool show)
        {
            if (show && !IsFilterOptionsControlVisible)
            {
                FilterOptionsControlColumn.Width = FilterOptionsControlColumnWidth;
                FilterOptionsControlGridSplitterColumn.Width = FilterOptionsControlGridSplitterColumnWidth;
                FilterOptionsControlColumn.MinWidth = (double)Application.Current.Resources["FilterControlMinWidth"];
                FilterOptionsControl.UpdateHint();
            }
            else if (!show && IsFilterOptionsControlVisible)
            {
                FilterOptionsControlColumnWidth = FilterOptionsControlColumn.Width;
                FilterOptionsControlGridSplitterColumnWidth = FilterOptionsControlGridSplitterColumn.Width;

                // MinWidth is cleared before the widths go to zero, since a column's MinWidth
                // keeps it from shrinking below that size.
                FilterOptionsControlColumn.MinWidth = 0;
                FilterOptionsControlColumn.Width = new GridLength(0);
                FilterOptionsControlGridSplitterColumn.Width = new GridLength(0);
            }

            FilterOptionsControl.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
            FilterOptionsControlSplitter.Visibility = show ? Visibility.Visible : Visibility.Collapsed;

            if (show)
            {
                // UpdateSize runs after the pane has been made visible again.
                FilterOptionsControl.UpdateSize();
            }
        }

        /// <summary>
        /// True only when the current tab's grid has a selection of file objects and none of them
        /// is a volume, sub-root or root; two files and one volume selected give false. Tabs
        /// without a grid give false, because comparing the null count with zero is false.
        /// </summary>
        private bool IsAnyFileOrFolderSelectedInDataGrid
        {
            get
            {
                if (SelectedDataGrid?.SelectedItems.Count > 0)
                {
                    if (SelectedDataGrid?.IsSelectedItemFileObject == false)
                    {
                        return false;
                    }

                    foreach (FileObject item in SelectedDataGrid.SelectedItems)
                    {
                        if (item.IsVolumeOrSubRoot || item.IsRoot)
                        {
                            return false;
                        }
                    }

                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Like IsAnyFileOrFolderSelectedInDataGrid, but volumes, sub-roots and roots count as
        /// well.
        /// </summary>
        public bool HasSelectedTabItemsSelected
        {
            get
            {
                if (SelectedDataGrid?.SelectedItems.Count > 0)
                {
                    if (SelectedDataGrid?.IsSelectedItemFileObject == false)
                    {
                        return false;
                    }

                    return true;
                }

                return false;
            }
        }

        public bool IsDuplicatesTabSelected
        {
            get
            {
                return SelectedTab == FolderNavigation.TabItemType.Duplicates;
            }
        }

        public bool IsFilesTabSelected
        {
            get
            {
                return SelectedTab == FolderNavigation.TabItemType.Files;
            }
        }

        public bool HasTreeViewItemsSelected
        {
            get
            {
                return DiskStatTree.SelectedItem != null;
            }
        }

        /// <summary>
        /// The tree's selection counts unless the current folder was chosen from a data grid; None,
        /// TreeView and TreeMap all use the tree.
        /// </summary>
        public bool IsAnyFileObjectSelectedInDataGridOrTreeView
        {
            get
            {
                if (SelectedFolderSource != SelectedFolderSourceType.DataGrid)
                {
                    return HasTreeViewItemsSelected;
                }
                else
                {
                    return HasSelectedTabItemsSelected;
                }
            }
        }

        /// <summary>
        /// True while copied or cut items are waiting; unlike IsPasteAllowed it ignores the
        /// selected tab.
        /// </summary>
        public bool IsFileObjectsForShellAvailable
        {
            get
            {
                return FileObjectsToBePasted.Count > 0;
            }
        }

        /// <summary>
        /// Paste targets the selected folder and is allowed only on the Files tab while items are
        /// remembered.
        /// </summary>
        public bool IsPasteAllowed
        {
            get
            {
                return SelectedTab == FolderNavigation.TabItemType.Files
                    && FileObjectsToBePasted != null
                    && FileObjectsToBePasted.Count > 0;
            }
        }

        /// <summary>
        /// A cut moves the remembered items into the selected folder and then forgets them, so a
        /// second paste does nothing. A copy leaves them in place, so they can be pasted again in
        /// another folder. If the selected folder has no full path nothing happens, and a pending
        /// cut stays pending.
        /// </summary>
        public void Shell_Paste()
        {
            if (IsPasteAllowed)
            {
                if (CutFileObjects)
                {
                    if (SelectedFolder?.FullPath != null)
                    {
                        FileOperations.Move(FileObjectsToBePasted, SelectedFolder.FullPath);
                        CutFileObjects = false;
                        FileObjectsToBePasted.Clear();
                        return;
                    }
                }

                if (SelectedFolder?.FullPath != null)
                {
                    FileOperations.Copy(FileObjectsToBePasted, SelectedFolder.FullPath);
                }
            }
        }

        /// <summary>
        /// Copy and cut replace the remembered items; a null collection keeps the previous ones.
        /// </summary>
        public void Shell_Copy(FileObjectCollection fileObjects)
        {
            if (fileObjects != null)
            {
                fileObjects = PrioritizeMarkedOverSelectedItems(fileObjects);
                RememberFileObjectsForShell(fileObjects, false);
            }
        }

        public void Shell_Cut(FileObjectCollection fileObjects)
        {
            if (fileObjects != null)
            {
                fileObjects = PrioritizeMarkedOverSelectedItems(fileObjects);
                RememberFileObjectsForShell(fileObjects, true);
            }
        }

        /// <summary>
        /// Creates a folder inside the selected folder after the user confirms the dialog; only
        /// folders that are neither root nor sub-root qualify. A changed choice for moving into the
        /// created folder is saved before the folder is created. When that option is on, the new
        /// path is registered with RegisterFolderForSelectionWhenCreated together with the
        /// one-argument SelectFolder. A failure in saving or creating shows the same error message.
        /// </summary>
        public void Shell_NewFolder()
        {
            FileObject fileObject = SelectedFolder;
            if (fileObject?.IsFolder == true && !fileObject.IsRoot && !fileObject.IsSubRoot)
            {
                NewFolderDialog newFolderDialog = new NewFolderDialog(fileObject.FullPath, AppConfig.Settings.ChangeIntoCreatedFolder);
                // Any result other than true skips the creation.
                if (newFolderDialog.ShowDialog() == true)
                {
                    try
                    {
                        if (AppConfig.Settings.ChangeIntoCreatedFolder != newFolderDialog.ChangeIntoCreatedFolder)
                        {
                            AppConfig.Settings.ChangeIntoCreatedFolder = newFolderDialog.ChangeIntoCreatedFolder;
                            AppConfig.Save(true);
                        }

                        // CreateDirectory also creates missing parent folders and does nothing
                        // when the folder already exists.
                        System.IO.Directory.CreateDirectory(newFolderDialog.NewFolderPath);
                        if (AppConfig.Settings.ChangeIntoCreatedFolder)
                        {
                            FileObject.RegisterFolderForSelectionWhenCreated(newFolderDialog.NewFolderPath, SelectFolder);
                        }
                    }
                    catch
                    {
                        MessageBoxEx.Show(string.Format(Properties.Resources.NewFolderDialog_Error_Msg, newFolderDialog.NewFolderPath), Properties.Resources.NewFolderDialog_Error_Title, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
            }
        }

        /// <summary>
        /// Roots, sub-roots and volumes cannot be renamed. The comparison is case-sensitive, so a
        /// rename that only changes case, such as a.txt to A.txt, still calls MoveFile, while an
        /// unchanged path does nothing. Any exception shows an error naming the new path.
        /// </summary>
        public void Shell_Rename(FileObject fileObject)
        {
            if (fileObject != null && !fileObject.IsRoot && !fileObject.IsSubRoot && !fileObject.IsVolume)
            {
                RenameDialog renameDialog = new RenameDialog(fileObject);
                if (renameDialog.ShowDialog() == true)
                {
                    try
                    {
                        if (string.Compare(fileObject.FullPath, renameDialog.NewNamePath, false) != 0)
                        {
                            NativeMethods.MoveFile(fileObject.FullPath, renameDialog.NewNamePath);
                        }
                    }
                    catch
                    {
                        MessageBoxEx.Show(string.Format(Properties.Resources.RenameDialog_Error_Msg, renameDialog.NewNamePath), Properties.Resources.RenameDialog_Error_Title, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
            }
        }

        /// <summary>
        /// Deletes the given items, asking first when AskBeforeDeletion is set; any answer other
        /// than Yes cancels. A null or empty collection returns before any prompt.
        /// </summary>
        public void Shell_Delete(FileObjectCollection fileObjects)
        {
            if (fileObjects == null)
            {
                return;
            }

            fileObjects = PrioritizeMarkedOverSelectedItems(fileObjects);
            if (fileObjects == null || fileObjects.Count == 0)
            {
                return;
            }

            if (AppConfig.UserSettings.AskBeforeDeletion)
            {
                // The prompt text differs for one, two and more items; for more than two it names
                // the first two and counts the rest, for example five items read as the first, the
                // second and 3 others.
                if (fileObjects.Count == 1)
                {
                    string msg = string.Format(Properties.Resources.DeleteFileOneFile_Msg, fileObjects[0]);
                    if (MessageBoxEx.Show(msg, Properties.Resources.DeleteFileOneFile_Msg_Title, MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                    {
                        return;
                    }
                }
                else if (fileObjects.Count == 2)
                {
                    string msg = string.Format(Properties.Resources.DeleteMoreThanOneFile2_Msg, fileObjects.Count, fileObjects[0], fileObjects[1]);
                    string title = string.Format(Properties.Resources.DeleteMoreThanOneFile2_Msg_Title, fileObjects.Count);
                    if (MessageBoxEx.Show(msg, title, MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                    {
                        return;
                    }
                }
                else if (fileObjects.Count > 2)
                {
                    string msg = string.Format(Properties.Resources.DeleteMoreThanOneFileN_Msg, fileObjects.Count, fileObjects[0], fileObjects[1], fileObjects.Count - 2);
                    string title = string.Format(Properties.Resources.DeleteMoreThanOneFileN_Msg_Title, fileObjects.Count);
                    if (MessageBoxEx.Show(msg, title, MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                    {
                        return;
                    }
                }
            }

            // Reached only after a Yes, or directly when no confirmation is asked for.
            FileOperations.Delete(fileObjects);
        }

        /// <summary>
        /// Shows properties for the paths of all given items at once; a null collection does
        /// nothing.
        /// </summary>
        public void Shell_Properties(FileObjectCollection fileObjects)
        {
            if (fileObjects != null)
            {
                fileObjects = PrioritizeMarkedOverSelectedItems(fileObjects);
                FileProperties.Show(FileObjectCollection.GetPaths(fileObjects, false));
            }
        }

        /// <summary>
        /// Copies the items into FileObjectsToBePasted one by one, so later changes to the caller's
        /// collection do not change what gets pasted. The cut flag is set together with the new
        /// items.
        /// </summary>
        private void RememberFileObjectsForShell(FileObjectCollection fileObjects, bool cutItems)
        {
            CutFileObjects = cutItems;
            FileObjectsToBePasted.Clear();
            foreach (FileObject fileObject in fileObjects)
            {
                FileObjectsToBePasted.Add(fileObject);
            }
        }

        /// <summary>
        /// One-argument form passed as a callback by Shell_NewFolder; it records the data grid as
        /// the selection source.
        /// </summary>
        private void SelectFolder(FileObject selectedFolder)
        {
            SelectFolder(selectedFolder, SelectedFolderSourceType.DataGrid);
        }

        private FileObjectCollection PrioritizeMarkedOverSelectedItems(FileObjectCollection fileObjects)
        {
            return fileObjects;
        }

        /// <summary>
        /// Toggles each item's mark, so true becomes false and false becomes true, while a null
        /// mark stays null. The status bar is refreshed once after the loop.
        /// </summary>
        private void Shell_Mark(FileObjectCollection files)
        {
            if (files != null)
            {
                foreach (FileObject item in files)
                {
                    item.Marked = item.Marked == null ? null : !item.Marked;
                }

                MainWindow.ThisMainWindow?.UpdateStatusBar();
            }
        }

        /// <summary>
        /// Maps the tab control's selected item to a TabItemType, or None when no known tab is
        /// selected.
        /// </summary>
        public FolderNavigation.TabItemType SelectedTab
        {
            get
            {
                if (TabControl_Content.SelectedItem == Tab_VolumeList)
                {
                    return FolderNavigation.TabItemType.Volume;
                }
                else if (TabControl_Content.SelectedItem == Tab_FileList)
                {
                    return FolderNavigation.TabItemType.Files;
                }
                else if (TabControl_Content.SelectedItem == Tab_FilteredFileList)
                {
                    return FolderNavigation.TabItemType.FilteredFiles;
                }
                else if (TabControl_Content.SelectedItem == Tab_MarkedFileList)
                {
                    return FolderNavigation.TabItemType.MarkedFiles;
                }
                else if (TabControl_Content.SelectedItem == Tab_FileListStats)
                {
                    return FolderNavigation.TabItemType.LargestFiles;
                }
                else if (TabControl_Content.SelectedItem == Tab_FolderListStats)
                {
                    return FolderNavigation.TabItemType.LargestFolders;
                }
                else if (TabControl_Content.SelectedItem == Tab_FileTypeStats)
                {
                    return FolderNavigation.TabItemType.FileTypes;
                }
                else if (TabControl_Content.SelectedItem == Tab_FileCategoryStats)
                {
                    return FolderNavigation.TabItemType.FileCategories;
                }
                else if (TabControl_Content.SelectedItem == Tab_UsedSpaceStats)
                {
                    return FolderNavigation.TabItemType.UsedSpace;
                }
                else if (TabControl_Content.SelectedItem == Tab_Duplicates)
                {
                    return FolderNavigation.TabItemType.Duplicates;
                }
                else if (TabControl_Content.SelectedItem == Tab_DiskStatistics)
                {
                    return FolderNavigation.TabItemType.DiskStatistics;
                }
                else if (TabControl_Content.SelectedItem == Tab_TreeMap)
                {
                    return FolderNavigation.TabItemType.TreeMap;
                }

                return FolderNavigation.TabItemType.None;
            }

            // Setting the current tab again does nothing, so no SelectionChanged event, refresh or
            // history entry follows. Selecting another tab raises
            // TabControl_Content_SelectionChanged, and None or an unhandled value leaves the
            // selection as is.
            set
            {
                if (SelectedTab == value)
                {
                    return;
                }

                switch (value)
                {
                    case FolderNavigation.TabItemType.Volume:
                        Tab_VolumeList.IsSelected = true;
                        break;
                    case FolderNavigation.TabItemType.Files:
                        Tab_FileList.IsSelected = true;
                        break;
                    case FolderNavigation.TabItemType.FilteredFiles:
                        Tab_FilteredFileList.IsSelected = true;
                        break;
                    case FolderNavigation.TabItemType.MarkedFiles:
                        Tab_MarkedFileList.IsSelected = true;
                        break;
                    case FolderNavigation.TabItemType.LargestFiles:
                        Tab_FileListStats.IsSelected = true;
                        break;
                    case FolderNavigation.TabItemType.LargestFolders:
                        Tab_FolderListStats.IsSelected = true;
                        break;
                    case FolderNavigation.TabItemType.FileTypes:
                        Tab_FileTypeStats.IsSelected = true;
                        break;
                    case FolderNavigation.TabItemType.FileCategories:
                        Tab_FileCategoryStats.IsSelected = true;
                        break;
                    case FolderNavigation.TabItemType.UsedSpace:
                        Tab_UsedSpaceStats.IsSelected = true;
                        break;
                    case FolderNavigation.TabItemType.Duplicates:
                        Tab_Duplicates.IsSelected = true;
                        break;
                    case FolderNavigation.TabItemType.DiskStatistics:
                        Tab_DiskStatistics.IsSelected = true;
                        break;
                    case FolderNavigation.TabItemType.TreeMap:
                        Tab_TreeMap.IsSelected = true;
                        break;
                }
            }
        }

        /// <summary>
        /// Grid of the current tab for list tabs; null for file categories, used space, disk
        /// statistics, tree map and None.
        /// </summary>
        public SortKeepingDataGrid SelectedDataGrid
        {
            get
            {
                switch (SelectedTab)
                {
                    case FolderNavigation.TabItemType.Files:
                        return FileListControl.DataGrid;
                    case FolderNavigation.TabItemType.MarkedFiles:
                        return MarkedListControl.DataGrid;
                    case FolderNavigation.TabItemType.FilteredFiles:
                        return FilteredListControl.DataGrid;
                    case FolderNavigation.TabItemType.LargestFiles:
                        return LargestFilesControl.DataGrid;
                    case FolderNavigation.TabItemType.LargestFolders:
                        return LargestFoldersControl.DataGrid;
                    case FolderNavigation.TabItemType.FileTypes:
                        return FileTypesControl.DataGrid;
                    case FolderNavigation.TabItemType.Volume:
                        return VolumeListControl.DataGrid;
                    case FolderNavigation.TabItemType.Duplicates:
                        return DuplicatesListControl.DataGrid;
                    default:
                        break;
                }

                return null;
            }
        }

        /// <summary>
        /// Expands the tree's root node through DiskStatTree.ExpandRoot.
        /// </summary>
        public void UpdateTreeView()
        {
            DiskStatTree.ExpandRoot();
        }

        /// <summary>
        /// Captures the current widths of the tree column and its splitter. A width whose value is
        /// zero or less, as after the pane was hidden, is replaced with an Auto width, so showing
        /// the pane later does not restore a zero width.
        /// </summary>
        private void Init_ShowNavigationPane()
        {
            DiskStatTreeColumnWidth = DiskStatTreeColumn.Width;
            GridSplitterColumnWidth = GridSplitterColumn.Width;

            if (DiskStatTreeColumnWidth.Value <= 0)
            {
                DiskStatTreeColumnWidth = new GridLength(100, GridUnitType.Auto);
            }

            if (GridSplitterColumnWidth.Value <= 0)
            {
                GridSplitterColumnWidth = new GridLength(10, GridUnitType.Auto);
            }
        }

        /// <summary>
        /// Hiding captures the widths again first, so a width the user dragged is restored when the
        /// pane is shown; showing applies the captured widths. The tree and splitter visibility
        /// follow the flag either way.
        /// </summary>
        public void ShowNavigationPane(bool show)
        {
            if (show)
            {
                DiskStatTreeColumn.Width = DiskStatTreeColumnWidth;
                GridSplitterColumn.Width = GridSplitterColumnWidth;
            }
            else
            {
                Init_ShowNavigationPane();

                DiskStatTreeColumn.Width = new GridLength(0);
                GridSplitterColumn.Width = new GridLength(0);
            }

            DiskStatTree.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
            GridSplitter.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
