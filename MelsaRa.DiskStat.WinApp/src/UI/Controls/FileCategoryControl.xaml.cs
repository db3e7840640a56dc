/*
 * Lets the user view, add, edit, remove and reset the file categories held in
 * UserSettings.FileCategories, shown in a DataGrid through a view-model collection. Add and edit
 * open a FileGroupDialog with ProcessFileGroupResult as its callback. That callback changes the
 * settings list and then calls Update. Update rebuilds the view-model collection from the settings
 * and refreshes the button states. Remove and Reset ask for confirmation, change the settings and
 * then call Update. UserSettings must be assigned and Update called before the grid shows
 * anything, and while UserSettings is null the ?. calls turn every list change into a no-op.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using MelsaRa.DiskStat.LibEngine.Configuration;
using MelsaRa.DiskStat.LibEngine.DataStructures;
using MelsaRa.DiskStat.WinApp.Dialogs;
using MelsaRa.DiskStat.WinApp.ViewModels;
using MelsaRa.Shared.Lib.Base.Logging;
using MelsaRa.Shared.Lib.UI.Dialogs;

namespace MelsaRa.DiskStat.WinApp.UI.Controls
{
    /// <summary>
    /// Interaktionslogik für FileCategoryControl.xaml
    /// </summary>
    public partial class FileCategoryControl
    {
        #region Inits
        public FileCategoryControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Bound as the grid's ItemsSource; Update clears and refills this same instance rather
        /// than creating a new one.
        /// </summary>
        private readonly FileCategoryVMCollection FileGroupListVM = [];

        #endregion

        #region Properties

        public UserSettings UserSettings { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Dialog callback: a null original with a new category means an add, and both set means an
        /// edit. A null new category changes nothing, but the grid is still refreshed through
        /// Update.
        /// </summary>
        private void ProcessFileGroupResult(FileCategory originalFileGroup, FileCategory newFileGroup)
        {
            if (originalFileGroup == null && newFileGroup != null)
            {
                Internals.Log?.Debug("Add user FileGroup to FileGroup set");
                UserSettings?.FileCategories.Add(newFileGroup);
            }
            else if (originalFileGroup != null && newFileGroup != null)
            {
                Internals.Log?.Debug("Edit user FileGroup in FileGroup set");
                // An edit is done as remove-then-add, so the edited category is added again after
                // removal rather than replaced in place; if Remove finds no match, the new one is
                // still added.
                UserSettings?.FileCategories.Remove(originalFileGroup);
                UserSettings?.FileCategories.Add(newFileGroup);
            }
            Update();
        }

        #endregion

        #region UI Events

        private void AddFolder_Click(object sender, RoutedEventArgs e)
        {
            // Passing null as the original is what makes ProcessFileGroupResult treat the result
            // as a new category.
            var dialog = new FileGroupDialog(null);
            dialog.UpdateFuncCallback = ProcessFileGroupResult;
            dialog.ShowDialog();
        }

        private void Edit_Click(object sender, RoutedEventArgs e)
        {
            ShowEditDialog();
        }

        private void ShowEditDialog()
        {
            // With several rows selected, SelectedItem is the first of them, so only that category
            // is edited.
            if (DataGrid.SelectedItem != null)
            {
                var vm = (FileCategoryVM)DataGrid.SelectedItem;
                var dialog = new FileGroupDialog(vm.FileCategory);
                dialog.UpdateFuncCallback = ProcessFileGroupResult;
                dialog.ShowDialog();
            }
        }

        /// <summary>
        /// The prompt names the category when exactly one row is selected and shows the count
        /// otherwise; the button is only enabled when no non-Custom category is selected.
        /// </summary>
        private void Remove_Click(object sender, RoutedEventArgs e)
        {
            // Ask for confirmation to remove
            if (MessageBoxEx.Show(DataGrid.SelectedItems.Count == 1 ? string.Format(Properties.Resources.FileGroupsControl_Remove_1Item_Msg, ((FileCategoryVM)DataGrid.SelectedItem).Name) : 
                                string.Format(Properties.Resources.FileGroupsControl_Remove_nItems_Msg, DataGrid.SelectedItems.Count),
                                Properties.Resources.FileGroupsControl_Remove_Items_Title,
                                MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                // Only the settings list is changed inside the loop, so the grid's selection stays
                // intact while it is enumerated; the grid is rebuilt once afterwards by Update.
                foreach (var selectedItem in DataGrid.SelectedItems)
                {
                    var selectedCategory = (FileCategoryVM)selectedItem;
                    // Rows without an underlying FileCategory are skipped.
                    if (selectedCategory.FileCategory != null)
                    {
                        UserSettings?.FileCategories.Remove(selectedCategory.FileCategory);
                    }
                }
                Update();
            }
        }

        private void DataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateFoldersButtons();
        }

        #endregion

        #region Update UI

        public void Update()
        {
            FileGroupListVM.Clear();
            if (UserSettings?.FileCategories != null)
            {
                FileGroupListVM.AddRange(UserSettings.FileCategories);
            }
            // Reassigning the same instance keeps the grid bound after Clear and AddRange.
            DataGrid.ItemsSource = FileGroupListVM;
            UpdateFoldersButtons();
        }

        /// <summary>
        /// Edit needs at least one selected row. Remove also requires every selected row to be
        /// Custom, so built-in categories cannot be removed. For example, two Custom rows plus one
        /// default row enable Edit but disable Remove.
        /// </summary>
        private void UpdateFoldersButtons()
        {
            var selectedItemsCount = DataGrid.SelectedItems.Count;
            var containsDefaultItem = false;
            foreach (var item in DataGrid.SelectedItems)
            {
                var viewModel = (FileCategoryVM)item;
                if (viewModel.FileType != FileCategory.CategoryType.Custom)
                {
                    containsDefaultItem = true;
                    break;
                }
            }

            Edit.IsEnabled = selectedItemsCount >= 1;
            Remove.IsEnabled = selectedItemsCount >= 1 && !containsDefaultItem;
            AddFolder.IsEnabled = true;
        }

        #endregion

        private void Reset_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxEx.Show(Properties.Resources.FileGroupsControl_Reset_Msg, Properties.Resources.FileGroupsControl_Reset_Title,
                MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                if (UserSettings != null)
                {
                    // Replaces the whole list with the defaults, dropping all user categories;
                    // when UserSettings is null nothing happens and Update is not called.
                    UserSettings.FileCategories = AppConfig.GetDefaultFileCategories();
                    Update();
                }
            }
        }

        /// <summary>
        /// A double-click behaves like the Edit button.
        /// </summary>
        private void DataGrid_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ShowEditDialog();
        }
    }
}
