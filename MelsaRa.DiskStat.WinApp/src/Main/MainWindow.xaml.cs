/*
 * Main window code that ties the navigation pane and content area to drive discovery, scanning,
 * license state and color theme. The constructor caches a private system field and applies the
 * theme. OnSourceInitialized runs once the window handle exists; it hooks device-change messages
 * and restores the saved placement. Window_Loaded then sets up navigation and the tree, and posts
 * license validation to run later at background priority. Scans share a static cancellation token
 * and progress reporter in FileObject.ScanProgressState, and ScanUpdate refreshes navigation,
 * statistics and start buttons as states arrive. A static ThisMainWindow reference and a static
 * callback list let other code reach the window and react to theme changes.
 */
using MelsaRa.DiskStat.FileSystem;
using MelsaRa.DiskStat.LibEngine.Configuration;
using MelsaRa.DiskStat.LibUI.UIElements;
using MelsaRa.DiskStat.WinApp.Licensing;
using MelsaRa.License.SharedLib;
using MelsaRa.Shared.Lib.Base.Logging;
using MelsaRa.Shared.Lib.UI.Support;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;

namespace MelsaRa.DiskStat.WinApp.Main
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Reflected private static field of SystemParameters, looked up once per constructor call;
        /// stays null when the field isn't found, and EnsureStandardPopupAlignment then does
        /// nothing.
        /// </summary>
        private static FieldInfo _menuDropAlignmentField = null;

        /// <summary>
        /// Invoked at the end of UpdateStatusBar when set, so a listener can refresh its analysis
        /// status whenever the status bar counts change.
        /// </summary>
        public Action AnalysisStatusCallback;

        /// <summary>
        /// Created on first use in ToggleResourceSheme and reused for every later theme switch.
        /// </summary>
        private MelsaRa.Shared.Lib.UI.Support.ResDictSwitch ResDictSwitch;

        /// <summary>
        /// Definitions from WinUser.h
        /// </summary>
        private const int WM_DEVICECHANGE = 0x219;
        /// <summary>
        /// Set in the constructor so static and outside code can reach the current window;
        /// ScanUpdate and UpdateStatistics go through it with null checks.
        /// </summary>
        public static MainWindow ThisMainWindow = null;

        /// <summary>
        /// Serializes UpdateDrives, which runs both from device-change messages and from
        /// UpdateVirtualDrives, so two drive refreshes never interleave.
        /// </summary>
        private readonly object UpdateDrivesLock = new object();
        /// <summary>
        /// One wrapper shared by validation, the registration wizard and RevokeLicense, so they all
        /// act on the same license state.
        /// </summary>
        private readonly LicenseWrapper License = new LicenseWrapper();

        /// <summary>
        /// Static, so callbacks registered by any control run on every theme change of the window.
        /// </summary>
        private static List<Action> ToggleResourceShemeCallbackList = new List<Action>();

        /// <summary>
        /// Each method replaces the TabControl's whole ItemContainerStyle with a one-setter style,
        /// so any container style set before is lost, and the tab headers are collapsed or shown
        /// while the content stays.
        /// </summary>
        public static class ControlBase
        {
            /// <summary>
            /// Hides the TabControl
            /// </summary>
            /// <param name="tabControl">TabControl to hide</param>
            public static void HideTabControlHeader(TabControl tabControl)
            {
                if (tabControl == null)
                {
                    throw new ArgumentNullException(nameof(tabControl));
                }

                // A style with only a Visibility setter applies to every generated tab item, so
                // all headers change together.
                var style = new Style();
                style.Setters.Add(new Setter(UIElement.VisibilityProperty, Visibility.Collapsed));
                tabControl.ItemContainerStyle = style;
            }

            /// <summary>
            /// Shows the TabControl
            /// </summary>
            /// <param name="tabControl">TabControl to show</param>
            public static void ShowTabControlHeader(TabControl tabControl)
            {
                if (tabControl == null)
                {
                    throw new ArgumentNullException(nameof(tabControl));
                }

                var style = new Style();
                style.Setters.Add(new Setter(UIElement.VisibilityProperty, Visibility.Visible));
                tabControl.ItemContainerStyle = style;
            }
        }

        public MainWindow()
        {
            InitializeComponent();

            ThisMainWindow = this;

            // The field is fetched before the first alignment check so that
            // EnsureStandardPopupAlignment has it; the event subscription keeps the alignment
            // forced whenever system parameters change later.
            _menuDropAlignmentField = typeof(SystemParameters).GetField("_menuDropAlignment",
                BindingFlags.NonPublic | BindingFlags.Static);
            EnsureStandardPopupAlignment();
            SystemParameters.StaticPropertyChanged += SystemParameters_StaticPropertyChanged;

            // Applies the light or dark color dictionaries before the window is shown.
            ToggleResourceSheme();
        }

        public void SettingsUpdatedCallback()
        {
            // Reapplies category and file-type visibility after settings change.
            DiskStatContent.UpdateCategoryWithFileTypeVisibility();
        }

        public void ShowToolbar(bool show)
        {
            DiskStatNavigation.ToolbarGrid.Visibility = (show ? Visibility.Visible : Visibility.Collapsed);
        }

        private void SystemParameters_StaticPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // A system parameter change can restore the menu alignment and may switch the system
            // theme, so both are applied again here.
            EnsureStandardPopupAlignment();

            ToggleResourceSheme();
        }

        private static void EnsureStandardPopupAlignment()
        {
            // Only acts when the system reports true for MenuDropAlignment; writing false to the
            // cached field makes popups and menus use the standard alignment.
            if (SystemParameters.MenuDropAlignment && _menuDropAlignmentField != null)
            {
                _menuDropAlignmentField.SetValue(null, false);
            }
        }

        public void UpdateDrives()
        {
            lock (UpdateDrivesLock)
            {
                // Nothing is refreshed while no folder is selected, because RefreshDrives works
                // relative to the selected folder.
                if (SelectedFolder != null)
                {
                    // The parent is captured before the refresh, because the refresh can remove
                    // the selected folder from the tree and its parent link with it.
                    var parent = SelectedFolder.Parent;
                    // RefreshDrives reports whether the selected folder no longer exists, for
                    // example after its drive was unplugged.
                    bool selectedFolderGone = FileObject.RefreshDrives(SelectedFolder);
                    // Groups hidden at start while empty show once a drive appears in them.
                    foreach (var group in FileObject.Computer.SubFolders.Where(p => TreeViewHelper.ContainerFromItem(DiskStatContent.DiskStatTree.TreeViewControl, p)?.Visibility == Visibility.Collapsed))
                    {
                        // Expanding the group makes its tree container visible again.
                        DiskStatContent.DiskStatTree.ExpandSubRoot(group);
                    }

                    if (parent != null && selectedFolderGone)
                    {
                        // The selection moves to the parent so the content area does not keep
                        // showing a removed folder.
                        DiskStatContent.SelectFolder(parent);
                    }
                }
            }
        }

        private void ShowWindow(bool show)
        {
            if (show)
            {
                // Restoring first brings a minimized window back to its normal or maximized size
                // before it is shown and focused.
                SystemCommands.RestoreWindow(this);
                Show();
                Activate();
            }
            else
            {
                // Minimizing before hiding means a later ShowWindow(true) restores it from a known
                // state.
                WindowState = WindowState.Minimized;
                Hide();
            }
        }

        private void SaveWindowPosition()
        {
            // The placement is read from the native window handle as a string and saved, and
            // OnSourceInitialized restores it at the next start.
            AppConfig.Settings.WindowPosition = this.GetPlacement();
            AppConfig.Save(true);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Licensing runs first so its status-bar parts are reset before navigation and content
            // are filled.
            Init_Licensing();
            DiskStatNavigation.Init();
            DiskStatContent.UpdateItemSource();
            DiskStatContent.UpdateTreeView();

            // Started with /BACKGROUND: the window stays hidden until a second start shows it.
            if (AppConfig.StartInBackground)
            {
                ShowWindow(false);
            }
        }

        private void DriveSelectedCallback(AbstractVolume drive)
        {
            // Navigates the content area to the volume by its name.
            DiskStatContent.NavigateInSelectedVolume(drive.Name);
        }

        private void Window_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // XButton1 and XButton2 are the mouse's side buttons, mapped to back and forward
            // folder navigation.
            if (e.ChangedButton == MouseButton.XButton1)
            {
                DiskStatContent.FolderNavigation.Navigate(Logic.Navigation.FolderNavigation.NavigationType.Back);
            }
            else if (e.ChangedButton == MouseButton.XButton2)
            {
                DiskStatContent.FolderNavigation.Navigate(Logic.Navigation.FolderNavigation.NavigationType.Forward);
            }
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            SaveWindowPosition();
        }

        public void LoadVirtualDrives()
        {
            // The flag is stored in user settings before the refresh so the virtual drives are
            // taken into account by UpdateDrives.
            AppConfig.UserSettings.LoadVirtualDrivesByUser = true;
            UpdateVirtualDrives();
        }

        private void UpdateVirtualDrives()
        {
            // Update for Drive Letters and Drive Description with the new entries
            UpdateDrives();

            // Tree, navigation pane and navigation buttons are refreshed after UpdateDrives so
            // they show the new drive entries.
            DiskStatContent.UpdateTreeView();
            DiskStatNavigation.Update();
            DiskStatContent.NavigationBar.UpdateNavigationButtons();
        }
        public void LoadAnalysisFile()
        {
            // An empty or null path means the dialog was cancelled, and nothing is loaded.
            string analysisPath = FileDialogs.BrowseForFileToOpen(null, Properties.Resources.MainWindow_LoadOneVirtualDrive_Title, string.Format(Properties.Resources.MainWindow_LoadOneVirtualDrive_Filter, "oods"), "oods");
            if (!string.IsNullOrEmpty(analysisPath))
            {
                // The file path is stored in the configuration first; LoadVirtualDrives then loads
                // it together with the other saved analyses.
                AppConfig.AddNewAnalysisPath(analysisPath);

                LoadVirtualDrives();
            }
        }

        public void SaveAnalyzedDrive(FileObject folder = null)
        {
            // Without an argument the currently selected folder is saved.
            if (folder == null)
            {
                folder = SelectedFolder;
            }

            // Folders without analysis data are skipped silently, so the save dialog is never
            // shown for them.
            if (folder?.IsFolderAnalyzed == true)
            {
                string savePath = FileDialogs.BrowseForFileToSave(folder.DefaultFileNameForAnalysis, null, Properties.Resources.MainWindow_SaveOneVirtualDrive_Title, string.Format(Properties.Resources.MainWindow_LoadOneVirtualDrive_Filter, "oods"), "oods");
                if (!string.IsNullOrEmpty(savePath))
                {
                    folder.SaveAnalysisDataToDatabase(savePath);
                }
            }
        }
        public void RemoveAnalyzedDrive(FileObject folder)
        {
            // Only virtual root volumes, those loaded from an analysis file, can be removed; any
            // other folder is ignored.
            if (folder == null || !folder.IsVirtualAndRootVolume)
            {
                return;
            }

            // The stored analysis path is removed from the configuration before the volume itself,
            // so the file is not loaded again at the next start.
            AppConfig.RemoveAnalysisPath(folder?.GetVolume?.AbstractRootVolume?.DatabasePath);
            folder.RemoveVolume();

            // Re-expanding the loaded-drives group refreshes it after one of its volumes was
            // removed.
            DiskStatContent.DiskStatTree.ExpandSubRoot(FileObject.LoadedDrives);
            DiskStatNavigation.Update();
            DiskStatContent.NavigationBar.UpdateNavigationButtons();
        }
        public bool HasAnalyzedDrives
        {
            get
            {
                // Evaluated on every read, so it reflects scans finished or drives removed since
                // the last call.
                return (from p in FileObject.AllDrives where p.IsFolderAnalyzed select p).Any();
            }
        }
        public void FindDuplicates()
        {
            DiskStatContent.FindDuplicates();
        }

        private void Init_Licensing()
        {
            // Trial bar and update indicator start hidden and are only shown once the license and
            // update state are known.
            About_LicenseTrial_StatusBar.Visibility = Visibility.Collapsed;
            MainWindow_StatusBar_UpdateAvailable.Visibility = Visibility.Collapsed;
            Update_Init();

            // Validation is posted at Background priority so it runs after the window has finished
            // its higher-priority loading work; passing true shuts the application down on an
            // unusable license.
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background,
                new Action(delegate
                {
                    LicenseUpdate(false, true);
                })
            );
        }

        public OOLicenseResult LicenseResult
        {
            get
            {
                // Each read validates the license anew; nothing is cached.
                return License.ValidateLicense();
            }
        }

        /// <summary>
        /// Validates the license, shows the registration wizard when needed, and returns whether
        /// the window could be updated for a usable license; with shutDownApp it shuts the
        /// application down on every false path.
        /// </summary>
        private bool LicenseUpdate(bool forceShowRegWizard, bool shutDownApp)
        {
            OOLicenseResult licenseResult = null;

            try
            {
                using (new WaitCursor())
                {
                    // The splash screen is closed right after the first validation, so it does not
                    // stay in front of the wizard.
                    licenseResult = License.ValidateLicense();

                    ((App)System.Windows.Application.Current).CloseSplashScreen();
                }

                // The wizard is forced when the caller asks for it, when no result or an invalid
                // result comes back, or when the license is a trial.
                forceShowRegWizard = forceShowRegWizard || licenseResult == null || !licenseResult.IsLicenseValid || licenseResult.IsTrial;

                if (forceShowRegWizard)
                {
                    // The main content is disabled while the wizard is open, and the license is
                    // validated again afterwards because the wizard may have changed it.
                    EnableMainWindow(false);

                    ShowRegWizard();

                    using (new WaitCursor())
                    {
                        licenseResult = License.ValidateLicense();
                    }
                }

                // Only a missing result, or an invalid license with no days left, is fatal; for
                // example an invalid result with 3 days left goes on to UpdateLicenseInMainWindow.
                if (licenseResult == null || (!licenseResult.IsLicenseValid && licenseResult.LicenseDaysLeft <= 0))
                {
                    if (shutDownApp)
                    {
                        ((App)System.Windows.Application.Current).SafeShutdown();
                    }

                    return false;
                }
            }
            catch (Exception ex)
            {
                // Any exception during validation or the wizard is logged at debug level and
                // treated as an unusable license.
                Internals.Log?.Debug(ex);

                if (shutDownApp)
                {
                    ((App)System.Windows.Application.Current).SafeShutdown();
                }

                return false;
            }

            if (!UpdateLicenseInMainWindow(licenseResult))
            {
                if (shutDownApp)
                {
                    ((App)System.Windows.Application.Current).SafeShutdown();
                }

                return false;
            }

            return true;
        }

        private void ShowRegWizard()
        {
            // The wizard receives the shared license wrapper so that the next validation sees what
            // it registered.
            RegWizardWrapper RegWiz = new RegWizardWrapper();
            RegWiz.LaunchRegWizard(this, this.License);
        }

        /// <summary>
        /// Public entry that validates anew and updates the window; returns false when validation
        /// fails or throws.
        /// </summary>
        public bool UpdateLicenseInMainWindow()
        {
            OOLicenseResult licenseResult = null;
            try
            {
                using (new WaitCursor())
                {
                    licenseResult = License.ValidateLicense();
                }

                return UpdateLicenseInMainWindow(licenseResult);
            }
            catch (Exception ex)
            {
                Internals.Log?.Debug(ex);

                return false;
            }
        }

        private bool UpdateLicenseInMainWindow(OOLicenseResult licenseResult)
        {
            // A null result leaves the window unchanged and reports failure.
            if (licenseResult == null)
            {
                return false;
            }

            // The update indicator is refreshed on every license update.
            Update_Init();

            // A non-trial result enables the window, hides the trial bar and sets the plain
            // application title.
            if (!licenseResult.IsTrial)
            {
                EnableMainWindow(true);
                About_LicenseTrial_StatusBar.Visibility = Visibility.Collapsed;
                Title = Properties.Resources.ApplicationName;

                return true;
            }

            About_LicenseTrial_StatusBar.Visibility = Visibility.Visible;
            // Trial with less than one day left: the bar turns to the expired brush, the
            // register-now text is hidden and the content is disabled.
            if (licenseResult.LicenseDaysLeft < 1)
            {
                About_LicenseTrial_StatusBar.Background = (System.Windows.Media.SolidColorBrush)Application.Current.MainWindow.FindResource("LicenseTrialStatusBarExpiredBackgroundBrush");

                About_LicenseTrial_Notification.Text = string.Format(Properties.Resources.About_LicenseTrial_Notification_Expired, licenseResult.LicenseDaysLeft);
                About_LicenseTrial_RegisterNow_TextBlock.Visibility = Visibility.Collapsed;

                EnableMainWindow(false);
            }
            else
            {
                EnableMainWindow(true);

                // Exactly one day uses the singular text; otherwise the day count is formatted in,
                // so 5 days left gives the n-days text with 5.
                About_LicenseTrial_Notification.Text = (licenseResult.LicenseDaysLeft == 1) ? Properties.Resources.About_LicenseTrial_Notification_1Day : string.Format(Properties.Resources.About_LicenseTrial_Notification_nDays, licenseResult.LicenseDaysLeft);
            }

            // Both trial branches end with the unregistered-trial title.
            Title = string.Format(Properties.Resources.App_Title_UnregisteredTrial, Properties.Resources.ApplicationName);

            return true;
        }

        private void EnableMainWindow(bool value)
        {
            // Properties are only written when they differ, which avoids needless property-change
            // work on repeated calls.
            if (DiskStatNavigation.IsEnabled != value)
            {
                DiskStatNavigation.IsEnabled = value;
            }

            if (DiskStatContent.IsEnabled != value)
            {
                DiskStatContent.IsEnabled = value;
            }

            // Disabled content is drawn at half opacity to show that it cannot be used.
            double opacity = value ? 1 : 0.5;
            if (DiskStatNavigation.Opacity != opacity)
            {
                DiskStatNavigation.Opacity = opacity;
            }

            if (DiskStatContent.Opacity != opacity)
            {
                DiskStatContent.Opacity = opacity;
            }
        }

        private void Update_Init()
        {
            // The indicator shows only when online checks are enabled and an update was found;
            // either setting off hides it.
            MainWindow_StatusBar_UpdateAvailable.IsUpdateAvailable = AppConfig.Settings.UpdateCheck.DoCheckOnline && AppConfig.Settings.UpdateCheck.IsUpdateAvailable;
            MainWindow_StatusBar_UpdateAvailable.Visibility = MainWindow_StatusBar_UpdateAvailable.IsUpdateAvailable == true ? Visibility.Visible : Visibility.Collapsed;
        }

        // Events
        private void About_LicenseTrial_StatusBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Clicking the trial bar forces the wizard but never shuts down, since the user is
            // already working in the app.
            LicenseUpdate(true, false);
        }
        public void RevokeLicense()
        {
            License.RevokeLicense();
        }

        public void ShowRegWizardForced()
        {
            // Forces the wizard and shuts the application down if the license is still unusable
            // afterwards.
            LicenseUpdate(true, true);
        }
        public FileObject SelectedTreeFileObject
        {
            get
            {
                return DiskStatContent?.DiskStatTree?.SelectedItem;
            }
        }

        /// <summary>
        /// Set by StartScan and read in ScanUpdate when the scan finishes, so a duplicate search
        /// can follow the scan.
        /// </summary>
        public bool SearchForDuplicatesAfterwards { get; set; }
        public void StartScan(FileObject selectedFolder = null, bool searchForDuplicatesAfterwards = false, bool useVolumeOrSubRoot = false)
        {
            // Without an argument the tree selection is scanned; with neither, nothing happens.
            if (selectedFolder == null)
            {
                if (SelectedTreeFileObject == null)
                {
                    return;
                }

                selectedFolder = SelectedTreeFileObject;
            }

            // A folder already scanning or queued is not started again.
            if (selectedFolder.IsScanRunningOrScheduled)
            {
                return;
            }

            if (useVolumeOrSubRoot && !selectedFolder.IsVolumeOrSubRoot)
            {
                // With useVolumeOrSubRoot the scan is widened from a subfolder to its volume or
                // sub-root.
                selectedFolder = selectedFolder.GetVolumeOrSubRoot;
            }

            SearchForDuplicatesAfterwards = searchForDuplicatesAfterwards;

            // A fresh token source replaces the previous one for each scan, so CancelAnalysis only
            // cancels the latest scan.
            FileObject.ScanProgressState.CancellationToken = new CancellationTokenSource();
            // Progress<T> posts its callback to the synchronization context captured at
            // construction, so when StartScan runs on the UI thread, ScanUpdate runs there too and
            // may touch controls.
            FileObject.ScanProgressState.Progress = new Progress<FileObject.ScanProgressState.StateType>(delegate (FileObject.ScanProgressState.StateType stateType)
            {
                ScanUpdate(stateType);
            });

            selectedFolder?.StartScan();
        }

        private void ScanUpdate(FileObject.ScanProgressState.StateType stateType)
        {
            // Started refreshes navigation only; Cancelled and Finished also reload statistics,
            // and only Finished can trigger the duplicate search.
            if (stateType == FileObject.ScanProgressState.StateType.Started)
            {
                DiskStatNavigation.Update();
                ThisMainWindow?.DiskStatContent.NavigationBar.UpdateNavigationButtons();
            }
            else if (stateType == FileObject.ScanProgressState.StateType.Cancelled)
            {
                UpdateStatistics();
            }
            else if (stateType == FileObject.ScanProgressState.StateType.Finished)
            {
                UpdateStatistics();

                if (SearchForDuplicatesAfterwards)
                {
                    FindDuplicates();
                }
            }

            // Runs for every state, including ones not matched above, so the start buttons always
            // follow the current scan state.
            UpdateAllScanProgressControls();
        }

        private void UpdateAllScanProgressControls()
        {
            // Start stays enabled only while no scan is running or queued and the selected folder
            // has no analysis data yet; after a finished scan of the selected folder it is
            // disabled.
            bool isStartButtonEnabled = !FileObject.IsAnyScanRunningOrScheduled && SelectedFolder?.HasFolderAnalysisData != true;

            DiskStatContent.ContentControl.DiskStatistics.ScanProgressControl.IsStartButtonEnabled = isStartButtonEnabled;
            DiskStatContent.ContentControl.LargestFilesControl.ScanProgressControl.IsStartButtonEnabled = isStartButtonEnabled;
            DiskStatContent.ContentControl.LargestFoldersControl.ScanProgressControl.IsStartButtonEnabled = isStartButtonEnabled;
            DiskStatContent.ContentControl.FileTypesControl.ScanProgressControl.IsStartButtonEnabled = isStartButtonEnabled;
            DiskStatContent.ContentControl.DiskStatFileCategoryStats.ScanProgressControl.IsStartButtonEnabled = isStartButtonEnabled;
            DiskStatContent.ContentControl.DiskStatUsedSpaceStats.ScanProgressControl.IsStartButtonEnabled = isStartButtonEnabled;

            DiskStatContent.ContentControl.FilteredListControl.ScanProgressControl.IsStartButtonEnabled = isStartButtonEnabled;
            DiskStatContent.ContentControl.TreeMapControl.ScanProgressControl.IsStartButtonEnabled = isStartButtonEnabled;

            // The duplicates view ignores existing analysis data, because a duplicate search can
            // run on an already analyzed folder.
            DiskStatContent.ContentControl.DuplicatesListControl.ScanProgressControl.IsStartButtonEnabled = !FileObject.IsAnyScanRunningOrScheduled;
        }
        public void CancelAnalysis()
        {
            // Does nothing when no scan has been started yet, because the token source is then
            // null.
            FileObject.ScanProgressState.CancellationToken?.Cancel();
        }
        public void UpdateStatistics()
        {
            DiskStatNavigation.Update();
            ThisMainWindow?.DiskStatContent.NavigationBar.UpdateNavigationButtons();

            // Reloads the content so the views show the new scan data.
            DiskStatContent.UpdateItemSource();
        }
        public FileObject SelectedFolder
        {
            get
            {
                return DiskStatContent.SelectedFolder;
            }
        }

        public void UpdateStatusBar()
        {
            // Either count can be null, meaning there is no grid or no usable selection.
            long? visibleItems = GetVisibleItemsOfCurrentDataGrid();
            long? selectedItems = GetSelectedItemsOfCurrentDataGrid();

            StatusBarControl.Show(visibleItems, selectedItems);

            this.DiskStatNavigation.Update();
            ThisMainWindow?.DiskStatContent.NavigationBar.UpdateNavigationButtons();
            AnalysisStatusCallback?.Invoke();
            DiskStatContent.UpdateDataGridMarkAllHeaders();
        }

        private long? GetSelectedItemsOfCurrentDataGrid()
        {
            // Selected items count only when the selection comes from the data grid; a tree
            // selection gives null.
            if (DiskStatContent.SelectedDataGrid != null && DiskStatContent.SelectedFolderSource == Main.Content.SelectedFolderSourceType.DataGrid)
            {
                int? selectedItemsCount = DiskStatContent.SelectedDataGrid.SelectedItems?.Count;
                if (!selectedItemsCount.HasValue)
                {
                    return null;
                }
                else
                {
                    return selectedItemsCount.Value;
                }
            }

            return null;
        }

        private long? GetVisibleItemsOfCurrentDataGrid()
        {
            if (DiskStatContent.SelectedDataGrid != null)
            {
                // Counts the items the grid currently shows, which is the visible item count.
                return DiskStatContent.SelectedDataGrid.Items.Count;
            }

            return null;
        }

        public static void AddToggleResourceShemeCallback(Action func)
        {
            // Contains uses delegate equality, so adding the same method on the same target twice
            // keeps one entry.
            if (!ToggleResourceShemeCallbackList.Contains(func))
            {
                ToggleResourceShemeCallbackList.Add(func);
            }
        }

        private static void ExecuteToggleResourceShemeCallback()
        {
            foreach (Action action in ToggleResourceShemeCallbackList)
            {
                action.Invoke();
            }
        }

        public void ToggleResourceSheme()
        {
            try
            {
                // Created lazily on the first toggle with the folder of color dictionaries.
                if (ResDictSwitch == null)
                {
                    ResDictSwitch = new MelsaRa.Shared.Lib.UI.Support.ResDictSwitch(this, "pack://application:,,,/MelsaRa.DiskStat.LibUI;component/ResourceDictionaries/Colors/");
                }

                // Callbacks run only when the switch reports a change, so repeated calls with the
                // same mode don't notify listeners.
                if (ResDictSwitch.ToggleResourceSheme(false, IsDarkMode))
                {
                    ExecuteToggleResourceShemeCallback();
                }
            }
            catch
            { }
        }

        public static bool IsDarkMode
        {
            get
            {
                // In system mode the operating system's dark-mode setting decides; otherwise only
                // the dark setting gives true.
                if (AppConfig.UserSettings.AppViewMode == UserSettings.AppViewModeEnum.system)
                {
                    return MelsaRa.Shared.Lib.UI.Support.ResDictSwitch.IsDarkModeOnSystemEnabled;
                }
                else
                {
                    return AppConfig.UserSettings.AppViewMode == UserSettings.AppViewModeEnum.dark;
                }
            }
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            // The window handle exists from this point on; the native extensions, the message hook
            // and the placement all need it.
            base.OnSourceInitialized(e);

            MelsaRa.Shared.Lib.Controls.MetroWindow.Extensions.MaximizeWindow.Initialize(this);
            MelsaRa.Shared.Lib.Controls.MetroWindow.Extensions.SingleInstance.Initialize(this);
            MelsaRa.Shared.Lib.Controls.MetroWindow.Extensions.SnapLayout.Initialize(this);

            InitializeUpdateDrives();

            // A saved placement is restored without minimizing the window.
            if (!string.IsNullOrEmpty(AppConfig.Settings.WindowPosition))
            {
                MainWindowEx.SetPlacement(this, AppConfig.Settings.WindowPosition, false);
            }
        }

        public void InitializeUpdateDrives()
        {
            (PresentationSource.FromVisual(this) as HwndSource)?.AddHook(UpdateDrives_WndProc);
        }

        private IntPtr UpdateDrives_WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Windows sends WM_DEVICECHANGE when devices such as drives are added or removed;
            // marking it handled stops further processing of the message, and the return value is
            // zero.
            if (msg == WM_DEVICECHANGE)
            {
                UpdateDrives();
                handled = true;
            }

            return IntPtr.Zero;
        }
    }
}
