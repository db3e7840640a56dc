/*
 * Lets the user add, replace, remove and reset the excluded folders held in a UserSettings
 * instance, which the host assigns before calling Update. Each change edits
 * UserSettings.ExcludedFileObjects directly and then calls Update. Update rebuilds the grid from
 * that list and refreshes the button states, so the grid's rows are never edited in place. While
 * UserSettings is null, edits do nothing and the grid is built from a null list.
 */
using MelsaRa.DiskStat.LibEngine.Configuration;
using MelsaRa.DiskStat.LibUI.UIElements;
using MelsaRa.DiskStat.WinApp.Properties;
using MelsaRa.DiskStat.WinApp.ViewModels;
using MelsaRa.Shared.Lib.UI.Dialogs;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MelsaRa.DiskStat.WinApp.UI.Controls
{
  /// <summary>
  /// Interaction logic for ExcludedFoldersControl.xaml
  /// </summary>
  public partial class ExcludedFoldersControl : UserControl
  {
    public UserSettings UserSettings { get; set; }

    private readonly ExcludedFolderViewModelCollection ExcludedFolderList_ViewModel = new ExcludedFolderViewModelCollection();

    public ExcludedFoldersControl() => InitializeComponent();

    /// <summary>
    /// Serves both adding (oldFolder empty) and editing (oldFolder is the selected entry). The old
    /// entry is removed only after the duplicate check passes, so a cancelled or duplicate choice
    /// leaves the list as it was.
    /// </summary>
    private void BrowseFolder(string oldFolder)
    {
      string newFolder = FileDialogs.BrowseForFolder(oldFolder);

      // No folder selected. Do nothing
      if (string.IsNullOrEmpty(newFolder))
        return;

      // Old and new folder are equal. Nothing has changed
      if (oldFolder == newFolder)
        return;

      // Check if new folder already exists in list. Show note and quit in this case
      if (UserSettings?.ExcludedFileObjects?.Exists(newFolder) == true)
      {
        _ = MessageBoxEx.Show(string.Format(format: Properties.Resources.ExcludedFoldersControl_Msg_AddFolder_AlreadyExists, newFolder),
                              caption: Properties.Resources.ExcludedFoldersControl_Msg_AddFolder_AlreadyExists_Title,
                              MessageBoxButton.OK,
                              MessageBoxImage.Asterisk);
        return;
      }

      // Remove old folder if there is one
      if (!string.IsNullOrEmpty(oldFolder))
        _ = UserSettings?.ExcludedFileObjects?.Remove(oldFolder);

      // After removing from list and new folder is not found than now add new folder
      UserSettings?.ExcludedFileObjects?.Add(Path.Combine(newFolder, "*"));

      Update();
    }

    private void AddFolder_Click(object sender, RoutedEventArgs e) => BrowseFolder("");

    private void Edit_Click(object sender, RoutedEventArgs e) => ShowEditDialog();

    private void ShowEditDialog()
    {
      // A double-click reaches this even when no row is selected, hence the guard. With several
      // rows selected, only SelectedItem, the first of them, is edited.
      if (DataGrid.SelectedItem == null) return;
      BrowseFolder(((ExcludedFolderViewModel)DataGrid.SelectedItem).ExcludedFolder);
    }

    private void Remove_Click(object sender, RoutedEventArgs e)
    {
      // UpdateFoldersButtons enables Remove only when a row is selected. With one row selected the
      // message names the folder; with more it shows the count.
      if (MessageBoxEx.Show(
          messageBoxText: DataGrid.SelectedItems.Count == 1
                      ? string.Format(Properties.Resources.ExcludedFoldersControl_Remove_1Item_Msg, " " + ((ExcludedFolderViewModel)DataGrid.SelectedItem).ExcludedFolder)
                      : string.Format(format: Properties.Resources.ExcludedFoldersControl_Remove_nItems_Msg, DataGrid.SelectedItems.Count),
          caption: Properties.Resources.ExcludedFoldersControl_Remove_Items_Title,
          MessageBoxButton.YesNo,
          MessageBoxImage.Question) != MessageBoxResult.Yes) return;

      // This loop only edits the settings list; Update replaces the grid's rows afterwards.
      foreach (ExcludedFolderViewModel item in DataGrid.SelectedItems)
        _ = UserSettings?.ExcludedFileObjects?.Remove(item.ExcludedFolder);

      Update();
    }

    private void DataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e) => UpdateFoldersButtons();

    public void Update()
    {
      ExcludedFolderList_ViewModel.InitListView(dataGrid: DataGrid,
                                                excludedFiles: UserSettings?.ExcludedFileObjects);
      UpdateFoldersButtons();
    }

    private void UpdateFoldersButtons()
    {
      long selectedCount = DataGrid.SelectedItems.Count;
      // Runs after every rebuild and every selection change, so Edit and Remove follow the current
      // selection.
      Edit.IsEnabled = selectedCount >= 1;
      Remove.IsEnabled = selectedCount >= 1;
      AddFolder.IsEnabled = true;
    }

    private void Reset_Click(object sender, RoutedEventArgs e)
    {
      if (MessageBoxEx.Show(messageBoxText: Properties.Resources.ExcludedFoldersControl_Reset_Msg,
                            caption: Properties.Resources.ExcludedFoldersControl_Reset_Title,
                            MessageBoxButton.YesNo,
                            MessageBoxImage.Question) == MessageBoxResult.Yes &&
          UserSettings != null)
      {
        // The whole list is replaced by the defaults, discarding every user entry. This happens
        // only when the user answered Yes and settings exist.
        UserSettings.ExcludedFileObjects = AppConfig.GetDefaultExcludedFolders();
        Update();
      }
    }

    private void DataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e) => ShowEditDialog();
  }
}
