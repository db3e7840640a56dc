/*
 * Keeps a WPF menu and toolbar in step with the application state and forwards their clicks to the
 * main window and its content area. Update reads static FileObject state (whether a scan is
 * running or scheduled, the marked count, the drive root nodes), the current selection and
 * AppConfig.UserSettings, and from them sets which items are enabled or visible. Init must run
 * once the main window and its content exist, because it applies the saved view settings and then
 * calls Update. The click handlers hold little logic: most reach the main window through the
 * static ThisMainWindow and guard it with null checks, so a click with no window does nothing.
 */
using MelsaRa.DiskStat.LibEngine.Configuration;
using MelsaRa.DiskStat.WinApp.Logic.Navigation;
using MelsaRa.DiskStat.WinApp.Support;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using MelsaRa.DiskStat.WinApp.Logic;
using MelsaRa.DiskStat.WinApp.Dialogs;
using MelsaRa.Shared.Lib.UI.Support;
using sharedSupport = MelsaRa.Shared.Lib.UI.Support;

namespace MelsaRa.DiskStat.WinApp.UI.Controls
{
    public partial class NavigationControl
    {
        /// <summary>
        /// Resolved again on each access through the static main window reference, so it is null
        /// whenever there is no main window and every caller must guard it with ?. or a null check.
        /// </summary>
        private Main.Content DiskStatContent => Main.MainWindow.ThisMainWindow?.DiskStatContent;

        /// <summary>
        /// Null when either the content or its selected folder is null; the checks in Update
        /// compare against true or false, so a null folder counts as a condition that is not met.
        /// </summary>
        private FileObject SelectedFolder => DiskStatContent?.SelectedFolder;

        public NavigationControl()
        {
            InitializeComponent();
        }

        public void Init()
        {
            // Copies the saved settings into the check boxes and applies them, so each check state
            // and the pane it controls start out matching; the View click handlers later write the
            // other way.
            Menu_View_NavigationPane.IsChecked = AppConfig.UserSettings.ShowNavigationPane;
            DiskStatContent?.ShowNavigationPane(AppConfig.UserSettings.ShowNavigationPane);

            Menu_View_Toolbar.IsChecked = AppConfig.UserSettings.ShowToolbar;
            Main.MainWindow.ThisMainWindow?.ShowToolbar(AppConfig.UserSettings.ShowToolbar);

            // Update runs before the navigation buttons are refreshed, so the menus are set before
            // the bar's own buttons.
            Update();
            DiskStatContent?.NavigationBar.UpdateNavigationButtons();
        }

        private void MenuStop_Click(object sender, RoutedEventArgs e)
        {
            DiskStatContent?.NavigationBar.StopButtonClick();
        }

        // updates all navigation menus
        public void Update()
        {
            // Read once, so every item set below in this pass sees the same scan state.
            bool scanRunningOrScheduled = FileObject.IsAnyScanRunningOrScheduled;

            // update buttons of navigation bar
            DiskStatContent?.NavigationBar.UpdateButtons();


            // Start and Stop always get opposite states, so exactly one of them can be used.
            Menu_StartButton.IsEnabled = !scanRunningOrScheduled;
            Menu_StopButton.IsEnabled = scanRunningOrScheduled;

            // `== true` turns a null folder into false, so with no selection the duplicate search
            // stays disabled.
            DuplicatesButton.IsEnabled = !scanRunningOrScheduled
                                         && SelectedFolder?.IsFolderAnalyzed == true;

            Menu_Edit.IsEnabled = !scanRunningOrScheduled;
            Menu_BatchProcessing.IsEnabled = !scanRunningOrScheduled;
            Menu_Export.IsEnabled = !scanRunningOrScheduled;

            // The seven marked-file actions share one rule: no scan running or scheduled and at
            // least one marked item. With MarkedCount 0 all seven are disabled, whatever the scan
            // state.
            ExportButton.IsEnabled = !scanRunningOrScheduled && FileObject.MarkedCount > 0;
            CopyPathsToClipboardButton.IsEnabled = !scanRunningOrScheduled && FileObject.MarkedCount > 0;
            CopyPathsToNotepadButton.IsEnabled = !scanRunningOrScheduled && FileObject.MarkedCount > 0;
            UnMarkAllButton.IsEnabled = !scanRunningOrScheduled && FileObject.MarkedCount > 0;
            BatchCopyButton.IsEnabled = !scanRunningOrScheduled && FileObject.MarkedCount > 0;
            BatchMoveButton.IsEnabled = !scanRunningOrScheduled && FileObject.MarkedCount > 0;
            BatchDeleteButton.IsEnabled = !scanRunningOrScheduled && FileObject.MarkedCount > 0;
            // Marking duplicates or originals needs the selected folder to report duplicates; a
            // null folder gives false.
            MarkAllDuplicatesButton.IsEnabled = !scanRunningOrScheduled && SelectedFolder?.HasDuplicates == true;
            MarkAllOriginalsButton.IsEnabled = !scanRunningOrScheduled && SelectedFolder?.HasDuplicates == true;

            // If the root node is null, `?.ChildrenCount > 0` compares a null int with 0, which is
            // false, so the entry is collapsed exactly as for an empty list.
            Menu_Statistics_Computer.Visibility = FileObject.Computer?.ChildrenCount > 0 ? Visibility.Visible : Visibility.Collapsed;
            Menu_Statistics_VolumeList_LocalDrives.Visibility = FileObject.LocalDrives?.ChildrenCount > 0 ? Visibility.Visible : Visibility.Collapsed;
            Menu_Statistics_VolumeList_NetworkDrives.Visibility = FileObject.NetworkDrives?.ChildrenCount > 0 ? Visibility.Visible : Visibility.Collapsed;
            Menu_Statistics_VolumeList_LoadedDrives.Visibility = FileObject.LoadedDrives?.ChildrenCount > 0 ? Visibility.Visible : Visibility.Collapsed;

            // The separator uses the OR of the four conditions above, so it shows whenever at
            // least one of the four entries is visible and hides with the last of them.
            Menu_Statistics_VolumeList_Separator.Visibility = FileObject.Computer?.ChildrenCount > 0 || FileObject.LocalDrives?.ChildrenCount > 0 || FileObject.NetworkDrives?.ChildrenCount > 0 || FileObject.LoadedDrives?.ChildrenCount > 0
                ? Visibility.Visible
                : Visibility.Collapsed;

            // The filtered-files entry and its separator always share one visibility.
            Menu_View_FilteredFiles.Visibility = DiskStatContent?.IsFilteredFileListVisible == true ? Visibility.Visible : Visibility.Collapsed;
            Menu_View_FilteredFiles_Separator.Visibility = DiskStatContent?.IsFilteredFileListVisible == true ? Visibility.Visible : Visibility.Collapsed;

            PasteButton.IsEnabled = DiskStatContent?.IsPasteAllowed == true;
            // `!= true` lets a null content pass the tab check, but then the selection check is
            // false, so Copy, Cut and Delete stay disabled with no content.
            CopyButton.IsEnabled = DiskStatContent?.IsDuplicatesTabSelected != true && DiskStatContent?.IsAnyFileObjectSelectedInDataGridOrTreeView == true;
            CutButton.IsEnabled = DiskStatContent?.IsDuplicatesTabSelected != true && DiskStatContent?.IsAnyFileObjectSelectedInDataGridOrTreeView == true;
            DeleteButton.IsEnabled = DiskStatContent?.IsDuplicatesTabSelected != true && DiskStatContent?.IsAnyFileObjectSelectedInDataGridOrTreeView == true;
            RenameButton.IsEnabled = DiskStatContent?.IsDuplicatesTabSelected != true && DiskStatContent?.SelectedFolder?.IsNewFolderAllowed == true;
            // The left operand is true only when DiskStatContent is not null, and && evaluates the
            // right operand only then, so its direct access cannot hit a null content.
            PropertiesButton.IsEnabled = DiskStatContent?.SelectedFolder?.IsPropertiesAllowed == true && DiskStatContent.IsAnyFileObjectSelectedInDataGridOrTreeView;
            NewFolderButton.IsEnabled = DiskStatContent?.IsFilesTabSelected == true;

            // When loaded drives are turned off, Save and Remove Analysis are not touched here and
            // keep whatever state they last had.
            if (AppConfig.UserSettings.LoadedDrivesEnabled)
            {
                // With automatic saving on, the manual Save button is hidden but its enabled state
                // is still computed below.
                SaveButton.Visibility = AppConfig.UserSettings.LoadedDrivesAutomaticSaveEnabled ? Visibility.Collapsed : Visibility.Visible;
                // Save needs a folder that is not a sub-root and is analyzed; with no folder,
                // `IsSubRoot == false` is false, so Save is disabled.
                SaveButton.IsEnabled = SelectedFolder?.IsSubRoot == false && SelectedFolder?.IsFolderAnalyzed == true;

                RemoveAnalysisButton.IsEnabled = SelectedFolder?.IsVirtualAndRootVolume == true;
            }
        }

        // events

        // refresh
        private void RefreshButton_Click(object sender, RoutedEventArgs e)
        {
            // Does the same as RefreshDrivesButton_Click: both reload the drive list through the
            // main window.
            Main.MainWindow.ThisMainWindow?.UpdateDrives();
        }

        // export selected file objects
        private void ExportButton_Click(object sender, RoutedEventArgs e)
        {
            // Exports the marked file objects; no argument is passed, so the export does not
            // depend on the current selection.
            Logic.ScrExport.ScrExport.ExportMarkedFiles();
        }

        // mark all items
        private void MarkAllButton_Click(object sender, RoutedEventArgs e)
        {
            // The work is queued on the dispatcher and runs after the click handler returns;
            // SelectedFolder is read again at that point, so the selection at run time is the one
            // that counts.
            Dispatcher.BeginInvoke((Action)(() =>
            {
                if (SelectedFolder != null)
                {
                    SelectedFolder.Marked = true;
                    // The status bar is refreshed only after the mark changes, so it shows the new
                    // state; with no folder neither step runs.
                    Main.MainWindow.ThisMainWindow?.UpdateStatusBar();
                }
            }));
        }

        // unmark all items
        private void UnMarkAllButton_Click(object sender, RoutedEventArgs e)
        {
            Dispatcher.BeginInvoke((Action)(() =>
            {
                if (SelectedFolder != null)
                {
                    SelectedFolder.Marked = false;
                    Main.MainWindow.ThisMainWindow?.UpdateStatusBar();
                }
            }));
        }

        // copy marked items
        private void BatchCopyButton_Click(object sender, RoutedEventArgs e)
        {
            // SelectedFolder may be null here; no check is made before the call.
            FileOperations.CopyMarked(SelectedFolder);
        }

        // move marked items
        private void BatchMoveButton_Click(object sender, RoutedEventArgs e)
        {
            FileOperations.MoveMarked(SelectedFolder);
        }

        // delete marked items
        private void BatchDeleteButton_Click(object sender, RoutedEventArgs e)
        {
            // Batch delete goes through the content's own menu handler and passes the original
            // sender and event arguments on.
            Main.MainWindow.ThisMainWindow?.DiskStatContent?.Menu_BatchProcessing_Delete_OnClick(sender, e);
        }

        private void LoadButton_Click(object sender, RoutedEventArgs e)
        {
            Main.MainWindow.ThisMainWindow?.LoadAnalysisFile();
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            Main.MainWindow.ThisMainWindow?.SaveAnalyzedDrive();
        }

        private void RefreshDrivesButton_Click(object sender, RoutedEventArgs e)
        {
            Main.MainWindow.ThisMainWindow?.UpdateDrives();
        }

        /// <summary>
        /// Opens the button's context menu directly below the button on a normal click, but only
        /// when the menu holds at least one visible item.
        /// </summary>
        private void MenuButton_Click(object sender, RoutedEventArgs e)
        {
            if (!(sender is Button button))
            {
                return;
            }

            bool found = false;

            foreach (object item in button.ContextMenu.Items)
            {
                // Only MenuItem entries count, so a menu with nothing but separators, or with all
                // items collapsed, is never opened.
                if (item is not null && item is MenuItem menuItem && menuItem.Visibility == Visibility.Visible)
                {
                    found = true;
                    break;
                }
            }

            // The IsOpen check keeps a second click from opening the menu again while it is
            // already showing.
            if (found && !button.ContextMenu.IsOpen)
            {
                button.ContextMenu.IsEnabled = true;
                // The placement target has to be the button for PlacementMode.Bottom to put the
                // menu under it.
                button.ContextMenu.PlacementTarget = button;
                button.ContextMenu.Placement = PlacementMode.Bottom;
                button.ContextMenu.IsOpen = true;
            }
        }

        private void Menu_File_Exit_Click(object sender, RoutedEventArgs e)
        {
            // Closing the main window is the whole exit path here.
            Main.MainWindow.ThisMainWindow?.Close();
        }

        // Duplicates
        private void DuplicatesButton_Click(object sender, RoutedEventArgs e)
        {
            Main.MainWindow.ThisMainWindow?.FindDuplicates();
        }

        private void MarkAllDuplicatesButton_Click(object sender, RoutedEventArgs e)
        {
            DiskStatContent?.Menu_MarkAllDuplicates_Click(sender, e);
        }

        private void MarkAllOriginalsButton_Click(object sender, RoutedEventArgs e)
        {
            DiskStatContent?.Menu_MarkAllOriginals_Click(sender, e);
        }

        private void CopyPathsToClipboardButton_Click(object sender, RoutedEventArgs e)
        {
            // The paths of the marked files are joined one per line; with no marked files the text
            // is empty.
            ClipboardEx.CopyTo(string.Join(Environment.NewLine, Logic.FileObjectCollection.GetPathsOfMarkedFiles()), true);
        }

        private void CopyPathsToNotepadButton_Click(object sender, RoutedEventArgs e)
        {
            ClipboardEx.SendTextToNotepad(string.Join(Environment.NewLine, Logic.FileObjectCollection.GetPathsOfMarkedFiles()), true);
        }

        private void UnselectGloballyButton_Click(object sender, RoutedEventArgs e)
        {
            // Clears the mark on the tree root instead of on the selected folder as
            // UnMarkAllButton_Click does; the status bar is refreshed even when there is no root.
            Dispatcher.BeginInvoke((Action)(() =>
            {
                if (FileObject.Root is not null)
                {
                    FileObject.Root.Marked = false;
                }
                Main.MainWindow.ThisMainWindow?.UpdateStatusBar();
            }));
        }

        // analysis
        private void Menu_Actions_AnalyzeAllDrives_Click(object sender, RoutedEventArgs e)
        {
            // The scan starts at the Computer node, the root above the drive lists shown in
            // Update.
            Main.MainWindow.ThisMainWindow?.StartScan(FileObject.Computer, false, false);
        }

        private void Menu_Actions_ResetAnalysises_Click(object sender, RoutedEventArgs e)
        {
            // Resetting and refreshing the statistics are queued together, so the statistics
            // redraw only after the reset has run.
            Dispatcher.BeginInvoke((Action)(() =>
            {
                FileObject.Computer?.ResetAll();
                Main.MainWindow.ThisMainWindow?.UpdateStatistics();
            }));
        }

        private void RemoveAnalysis_Click(object sender, RoutedEventArgs e)
        {
            // The selected folder is passed as it is and may be null; the button was enabled only
            // for a virtual root volume.
            Main.MainWindow.ThisMainWindow?.RemoveAnalyzedDrive(SelectedFolder);
        }

        // statistics
        private void Menu_Statistics_FileList_Click(object sender, RoutedEventArgs e)
        {
            // Each statistics handler only switches the content's tab, and does nothing when there
            // is no content.
            if (DiskStatContent is not null)
            {
                DiskStatContent.SelectedTab = FolderNavigation.TabItemType.Files;
            }
        }

        private void Menu_Statistics_MarkedFiles_Click(object sender, RoutedEventArgs e)
        {
            if (DiskStatContent is not null)
            {
                DiskStatContent.SelectedTab = FolderNavigation.TabItemType.MarkedFiles;
            }
        }

        private void Menu_View_FilteredFiles_Click(object sender, RoutedEventArgs e)
        {
            if (DiskStatContent is not null)
            {
                DiskStatContent.SelectedTab = FolderNavigation.TabItemType.FilteredFiles;
            }
        }

        private void Menu_Statistics_VolumeList_Click(object sender, RoutedEventArgs e)
        {
            if (DiskStatContent is not null)
            {
                DiskStatContent.SelectedTab = FolderNavigation.TabItemType.Volume;
            }
        }

        private void Menu_Statistics_DiskStatistics_Click(object sender, RoutedEventArgs e)
        {
            if (DiskStatContent is not null)
            {
                DiskStatContent.SelectedTab = FolderNavigation.TabItemType.DiskStatistics;
            }
        }

        private void Menu_Statistics_FileListStats_Click(object sender, RoutedEventArgs e)
        {
            if (DiskStatContent is not null)
            {
                DiskStatContent.SelectedTab = FolderNavigation.TabItemType.LargestFiles;
            }
        }

        private void Menu_Statistics_FolderListStats_Click(object sender, RoutedEventArgs e)
        {
            if (DiskStatContent is not null)
            {
                DiskStatContent.SelectedTab = FolderNavigation.TabItemType.LargestFolders;
            }
        }

        private void Menu_Statistics_FileTypeStats_Click(object sender, RoutedEventArgs e)
        {
            if (DiskStatContent is not null)
            {
                DiskStatContent.SelectedTab = FolderNavigation.TabItemType.FileTypes;
            }
        }

        private void Menu_Statistics_FileCategoryStats_Click(object sender, RoutedEventArgs e)
        {
            if (DiskStatContent is not null)
            {
                DiskStatContent.SelectedTab = FolderNavigation.TabItemType.FileCategories;
            }
        }

        private void Menu_Statistics_UsedSpaceStats_Click(object sender, RoutedEventArgs e)
        {
            if (DiskStatContent is not null)
            {
                DiskStatContent.SelectedTab = FolderNavigation.TabItemType.UsedSpace;
            }
        }

        private void Menu_Statistics_Duplicates_Click(object sender, RoutedEventArgs e)
        {
            if (DiskStatContent is not null)
            {
                DiskStatContent.SelectedTab = FolderNavigation.TabItemType.Duplicates;
            }
        }

        // Computer-List
        private void Menu_Statistics_Computer_Click(object sender, RoutedEventArgs e)
        {
            if (DiskStatContent is not null)
            {
                // The node is selected first and the tab switched after it, so the Volume tab
                // opens on the new folder; the selection is given the DataGrid source type.
                DiskStatContent.SelectFolder(FileObject.Computer, Main.Content.SelectedFolderSourceType.DataGrid);
                DiskStatContent.SelectedTab = FolderNavigation.TabItemType.Volume;
            }
        }

        // Drive-List
        private void Menu_Statistics_VolumeList_LocalDrives_Click(object sender, RoutedEventArgs e)
        {
            if (DiskStatContent is not null)
            {
                DiskStatContent.SelectFolder(FileObject.LocalDrives, Main.Content.SelectedFolderSourceType.DataGrid);
                DiskStatContent.SelectedTab = FolderNavigation.TabItemType.Volume;
            }
        }

        private void Menu_Statistics_VolumeList_NetworkDrives_Click(object sender, RoutedEventArgs e)
        {
            if (DiskStatContent is not null)
            {
                DiskStatContent.SelectFolder(FileObject.NetworkDrives, Main.Content.SelectedFolderSourceType.DataGrid);
                DiskStatContent.SelectedTab = FolderNavigation.TabItemType.Volume;
            }
        }

        private void Menu_Statistics_VolumeList_LoadedDrives_Click(object sender, RoutedEventArgs e)
        {
            if (DiskStatContent is not null)
            {
                DiskStatContent.SelectFolder(FileObject.LoadedDrives, Main.Content.SelectedFolderSourceType.DataGrid);
                DiskStatContent.SelectedTab = FolderNavigation.TabItemType.Volume;
            }
        }

        /// <summary>
        /// A selection in the active tab's data grid wins over one in the tree view. A tree view
        /// selection gives at most one item and may give an empty collection if the flag is set but
        /// no item is selected. With neither kind of selection the result is null, which the Shell_
        /// handlers then receive.
        /// </summary>
        private Logic.FileObjectCollection SelectedItems
        {
            get
            {
                if (DiskStatContent?.HasSelectedTabItemsSelected == true)
                {
                    if (DiskStatContent?.SelectedDataGrid is not null)
                    {
                        return DiskStatContent.SelectedDataGrid.SelectedItemsClean;
                    }
                }

                if (DiskStatContent?.HasTreeViewItemsSelected == true)
                {
                    Logic.FileObjectCollection selectedFileObjectsInTreeView = new Logic.FileObjectCollection();

                    if (DiskStatContent?.DiskStatTree?.SelectedItem is not null)
                    {
                        selectedFileObjectsInTreeView.Add(DiskStatContent.DiskStatTree.SelectedItem);
                    }

                    return selectedFileObjectsInTreeView;
                }

                return null;
            }
        }

        private void CutButton_Click(object sender, RoutedEventArgs e)
        {
            // The selection is taken when the click happens, so a null or empty collection can
            // reach Shell_Cut.
            DiskStatContent?.Shell_Cut(SelectedItems);
        }

        private void CopyButton_Click(object sender, RoutedEventArgs e)
        {
            DiskStatContent?.Shell_Copy(SelectedItems);
        }

        private void PasteButton_Click(object sender, RoutedEventArgs e)
        {
            DiskStatContent?.Shell_Paste();
        }

        /// <summary>
        /// Recomputes every state when the Edit menu opens, so Paste, Copy and the other items
        /// match the selection at that moment.
        /// </summary>
        private void Menu_Edit_SubmenuOpened(object sender, RoutedEventArgs e)
        {
            Update();
        }

        private void SettingsButton_Click(object sender, RoutedEventArgs e)
        {
            if (Main.MainWindow.ThisMainWindow is null)
            {
                return;
            }

            // The main window's callback is handed to the dialog and later read back from it to be
            // run.
            SettingsDialog settingsDialog = new SettingsDialog(Main.MainWindow.ThisMainWindow.SettingsUpdatedCallback);

            // Settings change only when the dialog closes with OK and returns a settings object;
            // cancelling leaves everything untouched.
            if (settingsDialog.ShowDialog() == true && settingsDialog.UserSettings is not null)
            {
                AppConfig.Settings.UserSettings = settingsDialog.UserSettings;
                // Only now, with the new settings in force, may the main window refresh from them.
                settingsDialog.SettingsUpdatedCallback?.Invoke();
                // Saved after the callback, so the stored file holds the settings the window has
                // just taken on.
                AppConfig.Save(true);

                // A language change takes precedence: the culture is set, then the application
                // restarts, and the view-mode switch is skipped because it sits in the else
                // branch.
                if (settingsDialog.LanguageChanged)
                {
                    UICulture.SetCurrentCulture(AppConfig.LanguageCulture);
                    ((App)Application.Current).Restart();
                }
                else if (settingsDialog.AppViewModeChanged)
                {
                    Main.MainWindow.ThisMainWindow?.ToggleResourceSheme();
                }

                // The drive and view refreshes are checked apart from the language and view-mode
                // branch, so either or both can follow it.
                if (settingsDialog.RefreshOfDrivesRequired)
                {
                    Main.MainWindow.ThisMainWindow?.UpdateDrives();
                }

                if (settingsDialog.RefreshOfViewRequired)
                {
                    FileObject.RefreshView();
                }
            }
        }

        private void HelpButton_Click(object sender, RoutedEventArgs e)
        {
            // Opens the online help address in the browser; nothing else in the application
            // changes.
            sharedSupport.Browser.OpenBrowser(ProductURI.OnlineHelpURI);
        }

        private void AboutButton_Click(object sender, RoutedEventArgs e)
        {
            // With no main window there is no license result to show, so the dialog is not opened.
            if (Main.MainWindow.ThisMainWindow is null)
            {
                return;
            }

            AboutDialog aboutDialog = new AboutDialog(Main.MainWindow.ThisMainWindow?.LicenseResult);

            if (Main.MainWindow.ThisMainWindow is not null)
            {
                // The dialog gets the main window's revoke method so it can call it from the About
                // screen.
                aboutDialog.RevokeLicenseCallback = Main.MainWindow.ThisMainWindow.RevokeLicense;
            }

            aboutDialog.ShowDialog();

            // The flag is read after the modal dialog closes, so the registration wizard opens
            // only once About is gone.
            if (aboutDialog.ShowRegWizard)
            {
                Main.MainWindow.ThisMainWindow?.ShowRegWizardForced();
            }
        }

        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            // Deletes the same selection the Cut and Copy buttons use, with a null collection when
            // nothing is selected.
            DiskStatContent?.Shell_Delete(SelectedItems);
        }

        private void RenameButton_Click(object sender, RoutedEventArgs e)
        {
            // Only the first selected item is renamed; with no selection, or an empty one, null is
            // passed on.
            DiskStatContent?.Shell_Rename(SelectedItems?.FirstOrDefault());
        }

        private void NewFolderButton_Click(object sender, RoutedEventArgs e)
        {
            // A new folder is created without passing a selection; the button is enabled only
            // while the Files tab is selected.
            DiskStatContent?.Shell_NewFolder();
        }

        private void PropertiesButton_Click(object sender, RoutedEventArgs e)
        {
            DiskStatContent?.Shell_Properties(SelectedItems);
        }

        private void CheckForUpdatedVersionButton_Click(object sender, RoutedEventArgs e)
        {
            // Opens the update-check address in the browser.
            sharedSupport.Browser.OpenBrowser(ProductURI.CheckForUpdatedVersionURI);
        }

        private void Menu_Statistics_TreeMap_Click(object sender, RoutedEventArgs e)
        {
            if (DiskStatContent is not null)
            {
                DiskStatContent.SelectedTab = FolderNavigation.TabItemType.TreeMap;
            }
        }

        private void Menu_View_NavigationPane_Click(object sender, RoutedEventArgs e)
        {
            // Writes the check state back to the settings and applies it at once; saving to disk
            // is not done here.
            AppConfig.UserSettings.ShowNavigationPane = Menu_View_NavigationPane.IsChecked;
            DiskStatContent?.ShowNavigationPane(Menu_View_NavigationPane.IsChecked);
        }

        private void Menu_View_Toolbar_Click(object sender, RoutedEventArgs e)
        {
            // Follows the same pattern as the navigation pane: store the check state, then show or
            // hide the toolbar.
            AppConfig.UserSettings.ShowToolbar = Menu_View_Toolbar.IsChecked;
            Main.MainWindow.ThisMainWindow?.ShowToolbar(Menu_View_Toolbar.IsChecked);
        }

        private void Menu_StartButton_Click(object sender, RoutedEventArgs e)
        {
            // Start and Stop from the menu act through the navigation bar's own button handlers,
            // the same way MenuStop_Click does.
            DiskStatContent?.NavigationBar.StartButtonClick();
        }

        private void Menu_StopButton_Click(object sender, RoutedEventArgs e)
        {
            DiskStatContent?.NavigationBar.StopButtonClick();
        }
    }
}
