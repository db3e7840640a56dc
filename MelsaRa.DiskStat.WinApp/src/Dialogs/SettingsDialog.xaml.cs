/*
 * Settings dialog that edits an object obtained from Clone on AppConfig.UserSettings and writes it
 * back only on OK, so the caller reads the edited values from the UserSettings field. The Loaded
 * event fills the controls from that object, OK copies control state back through
 * AppConfig.UpdateSetting and the language and view-mode mappers, and Cancel just closes. The
 * public flags tell the caller which kinds of refresh the accepted changes need.
 */
using MelsaRa.DiskStat.LibEngine.Configuration;
using MelsaRa.DiskStat.LibEngine.Engine;
using MelsaRa.Shared.Lib.UI.Support;
using System;
using System.Windows;
using System.Windows.Controls;

namespace MelsaRa.DiskStat.WinApp.Dialogs
{
    public partial class SettingsDialog : Window
    {
        public Action SettingsUpdatedCallback;
        public UserSettings UserSettings;

        /// <summary>
        /// Guard shared by LoadSettings and UpdateSettings; while it is true, UpdateSettings
        /// returns at once, so writes back into UserSettings cannot happen while the controls are
        /// being filled.
        /// </summary>
        private bool UpdatingSettings = false;

        #region Properties

        public bool AppViewModeChanged { get; private set; }

        public bool LanguageChanged { get; private set; }

        public bool RefreshOfDrivesRequired { get; private set; }

        public bool RefreshOfViewRequired { get; private set; }

        #endregion Properties

        public SettingsDialog(Action settingsUpdatedCallback)
        {
            InitializeComponent();

            this.SettingsUpdatedCallback = settingsUpdatedCallback;

            // The file-size control pushes each new byte value straight into UserSettings through
            // this callback, not through UpdateSettings, so its edits land in the object even if
            // the dialog is later cancelled.
            Settings_Duplicates_MinimumFileSizeForDuplicatesControl.UpdateSettingsCallback = UpdateSettingsCallback;

            UserSettings = (UserSettings)AppConfig.UserSettings.Clone();

            // Both child controls are handed the same object the dialog edits, and LoadSettings
            // later calls their Update to refresh them from it.
            Settings_FileGroups.UserSettings = UserSettings;
            Settings_Duplicates_ExcludedFolders.UserSettings = UserSettings;

            CenteredWindow.Set(this);
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            UpdateSettings();

            DialogResult = true;
            Close();
        }

        private void UpdateSettingsCallback(Int64 value)
        {
            if (UserSettings != null)
            {
                UserSettings.MinimumFileSizeForDuplicateCheckInBytes = value;
            }
        }

        private void SettingsChanged(object sender, RoutedEventArgs e)
        {
            // IsChecked is nullable, so comparing with true keeps the panel disabled for both
            // unchecked and indeterminate states.
            Settings_EnableLoadedDrives_Panel.IsEnabled = Settings_EnableLoadedDrives.IsChecked == true;
        }

        #region LoadSettings

        private void LoadSettings()
        {
            // Without an object there is nothing to show, and the controls keep their designer
            // defaults.
            if (UserSettings == null) return;

            UpdatingSettings = true;

            Settings_Language.SelectedIndex = GetLanguageIndex();

            // The enum's integer value is used directly as the combo index; UpdateAppViewMode maps
            // the index back, with 1 as light, 2 as dark and anything else as system.
            Settings_AppViewMode.SelectedIndex = (int)UserSettings.AppViewMode;

            Settings_ShowCategoriesWithFileTypes.IsChecked = UserSettings.ShowCategoriesWithFileTypes;

            Settings_Drives_ShowRemovableDrives.IsChecked = UserSettings.ShowRemovableDrives;

            Settings_Drives_HideDrivesNotReady.IsChecked = UserSettings.HideDrivesNotReady;

            Settings_View_ShowPercentageOfUsedSpaceRelativeToParent.IsChecked = UserSettings.ShowPercentageOfUsedSpaceRelativeToParent;

            Settings_FileOperation_AskBeforeDeletion.IsChecked = UserSettings.AskBeforeDeletion;

            Settings_Duplicates_MinimumFileSizeForDuplicatesControl.SetFileSize(UserSettings.MinimumFileSizeForDuplicateCheckInBytes);

            Settings_Duplicates_ExcludedFolders.Update();

            Settings_EnableLoadedDrives.IsChecked = UserSettings.LoadedDrivesEnabled;

            Settings_EnabledAutomaticLoadAnalysisData.IsChecked = UserSettings.LoadedDrivesAutomaticLoadEnabled;

            Settings_EnableAutomaticSaveOfAnalysisData.IsChecked = UserSettings.LoadedDrivesAutomaticSaveEnabled;

            // Mirrors SettingsChanged so the dependent panel starts out matching the stored
            // setting.
            Settings_EnableLoadedDrives_Panel.IsEnabled = UserSettings.LoadedDrivesEnabled;

            // The checkbox shows the inverse of IsExcluded, so checked means the cloud folders are
            // not excluded.
            Settings_EnableOneDriveCloudFolders.IsChecked = !UserSettings.CloudFolders.IsExcluded;

            Settings_AppLogEnabled.IsChecked = UserSettings.LogEnabled;

            Settings_FileGroups.Update();

            UpdatingSettings = false;
        }

        #endregion LoadSettings

        #region UpdateSettings

        private void UpdateSettings()
        {
            // The flags set below are only ever raised, never reset, so repeated calls keep any
            // earlier true result.
            if (UpdatingSettings == true) return;

            UpdatingSettings = true;

            AppConfig.UpdateSetting(Settings_AppLogEnabled.IsChecked, UserSettings, nameof(UserSettings.LogEnabled));

            AppConfig.UpdateSetting(Settings_ShowCategoriesWithFileTypes.IsChecked, UserSettings, nameof(UserSettings.ShowCategoriesWithFileTypes));

            // UpdateSetting's boolean result is used as a changed-value signal; toggling removable
            // drives, for example, marks the drive list for a refresh.
            if (AppConfig.UpdateSetting(Settings_Drives_ShowRemovableDrives.IsChecked, UserSettings, nameof(UserSettings.ShowRemovableDrives)))
            {
                RefreshOfDrivesRequired = true;
            }

            if (AppConfig.UpdateSetting(Settings_Drives_HideDrivesNotReady.IsChecked, UserSettings, nameof(UserSettings.HideDrivesNotReady)))
            {
                RefreshOfDrivesRequired = true;
            }

            if (AppConfig.UpdateSetting(Settings_View_ShowPercentageOfUsedSpaceRelativeToParent.IsChecked, UserSettings, nameof(UserSettings.ShowPercentageOfUsedSpaceRelativeToParent)))
            {
                RefreshOfViewRequired = true;
            }

            AppConfig.UpdateSetting(Settings_FileOperation_AskBeforeDeletion.IsChecked, UserSettings, nameof(UserSettings.AskBeforeDeletion));

            AppConfig.UpdateSetting(Settings_EnableLoadedDrives.IsChecked, UserSettings, nameof(UserSettings.LoadedDrivesEnabled));

            AppConfig.UpdateSetting(Settings_EnabledAutomaticLoadAnalysisData.IsChecked, UserSettings, nameof(UserSettings.LoadedDrivesAutomaticLoadEnabled));

            AppConfig.UpdateSetting(Settings_EnableAutomaticSaveOfAnalysisData.IsChecked, UserSettings, nameof(UserSettings.LoadedDrivesAutomaticSaveEnabled));

            if (UserSettings != null)
            {
                // Unchecked or indeterminate both give IsExcluded true.
                UserSettings.CloudFolders.IsExcluded = !(Settings_EnableOneDriveCloudFolders.IsChecked == true);
            }

            if (UpdateAppViewMode())
            {
                AppViewModeChanged = true;
            }

            if (UpdateLanguage())
            {
                LanguageChanged = true;
            }

            UpdatingSettings = false;
        }

        private bool UpdateLanguage()
        {
            // Comparing indices rather than codes means an unrecognized stored code, say "es",
            // maps to 0; if the user leaves index 0 selected, nothing is written and the stored
            // code is kept.
            if (GetLanguageIndex() != Settings_Language.SelectedIndex)
            {
                SetLanguageIndex(Settings_Language.SelectedIndex);

                return true;
            }

            return false;
        }

        public int GetLanguageIndex()
        {
            // The null-conditional turns a missing settings object into null, which falls to the
            // default case and yields 0, as does any code other than en, fr or de.
            switch (UserSettings?.Language)
            {
                case "en":
                    return 1;

                case "fr":
                    return 2;

                case "de":
                    return 3;

                default:
                case "":
                    return 0;
            }
        }

        public void SetLanguageIndex(int index)
        {
            if (UserSettings == null) return;

            // Inverse of GetLanguageIndex; index 2 stores "fr", and any index outside 1 to 3,
            // including -1 for no selection, stores an empty string.
            switch (index)
            {
                case 1: UserSettings.Language = "en"; break;
                case 2: UserSettings.Language = "fr"; break;
                case 3: UserSettings.Language = "de"; break;
                default:
                case 0: UserSettings.Language = ""; break;
            }
        }

        private bool UpdateAppViewMode()
        {
            UserSettings.AppViewModeEnum newAppViewMode;

            // Any index other than 1 or 2, including -1 for no selection, becomes system.
            switch (Settings_AppViewMode.SelectedIndex)
            {
                case 1:
                    newAppViewMode = UserSettings.AppViewModeEnum.light;
                    break;

                case 2:
                    newAppViewMode = UserSettings.AppViewModeEnum.dark;
                    break;

                default:
                case 0:
                    newAppViewMode = UserSettings.AppViewModeEnum.system;
                    break;
            }

            // Returns true only when the mode actually differs, which is what sets
            // AppViewModeChanged.
            if (UserSettings != null && UserSettings.AppViewMode != newAppViewMode)
            {
                UserSettings.AppViewMode = newAppViewMode;

                return true;
            }

            return false;
        }

        #endregion UpdateSettings

        #region Events

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Controls are filled here rather than in the constructor.
            LoadSettings();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Nothing is copied from the controls, but values already pushed by the file-size
            // callback remain in UserSettings.
            DialogResult = false;
            Close();
        }

        #endregion Events
    }
}
