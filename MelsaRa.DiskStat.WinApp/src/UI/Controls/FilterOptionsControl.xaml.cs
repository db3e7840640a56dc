/*
 * A WPF user control that edits the FilterVM in its DataContext. It offers date-modified, size and
 * category combo boxes, a choice between the current folder and all subfolders, and a list of
 * saved filters read from AppConfig.Settings.FilterList. It reaches the navigation bar's
 * FilterControl through the static MainWindow.ThisMainWindow, so the pattern text, width and reset
 * stay in step with that control. The combo items are built once in the constructor.
 * UpdateComboBoxes re-selects them from the view model on load, on data context change, on reset,
 * and after a saved filter is picked or deleted. The host closes the panel through CloseCallback.
 */
using MelsaRa.DiskStat.LibEngine.Configuration;
using MelsaRa.DiskStat.LibEngine.DataStructures;
using MelsaRa.DiskStat.WinApp.Main;
using MelsaRa.DiskStat.WinApp.Properties;
using MelsaRa.DiskStat.WinApp.ViewModels;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace MelsaRa.DiskStat.WinApp.UI.Controls
{
    /// <summary>
    /// Interaction logic for FilterOptionsControl.xaml
    /// </summary>
    public partial class FilterOptionsControl : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Set by the host. OK passes true and Close passes false; when it is left null, both
        /// buttons do nothing beyond their own layout changes.
        /// </summary>
        public Action<bool> CloseCallback;

        /// <summary>
        /// Null whenever DataContext is not a FilterVM, and most methods below then return early or
        /// skip their view-model work.
        /// </summary>
        public FilterVM FilterContext => this.DataContext as FilterVM;

        /// <summary>
        /// Both lookups walk null-conditional chains from the static main window, so they yield
        /// null until the main window and its navigation bar exist.
        /// </summary>
        private Content DiskStatContent => MainWindow.ThisMainWindow?.DiskStatContent;

        private FilterControl FilterControl => DiskStatContent?.NavigationBar?.FilterControl;

        public FilterOptionsControl()
        {
            InitializeComponent();

            // Item n holds enum value n in its Tag (UpdateComboBoxes selects by that index, the
            // TagConverter binding writes the Tag back); the size texts take their bounds in KB.
            foreach (string text in new[] { Properties.Resources.FilterOptionsControl_DateModified_None, Properties.Resources.FilterOptionsControl_DateModified_Today,
                Properties.Resources.FilterOptionsControl_DateModified_Yesterday, Properties.Resources.FilterOptionsControl_DateModified_ThisWeek,
                Properties.Resources.FilterOptionsControl_DateModified_LastWeek, Properties.Resources.FilterOptionsControl_DateModified_ThisMonth,
                Properties.Resources.FilterOptionsControl_DateModified_LastMonth, Properties.Resources.FilterOptionsControl_DateModified_ThisYear,
                Properties.Resources.FilterOptionsControl_DateModified_LastYear })
            {
                // The Tag is cast from Count before the item is added, so the first text gets enum
                // value 0, the second 1, and so on; the ninth text gets 8.
                FilterOptionsControl_DateModified.Items.Add(new ComboBoxItem { Content = text, Tag = (FilterDateModifiedEnum)FilterOptionsControl_DateModified.Items.Count });
            }

            foreach (string text in new[] { Properties.Resources.FilterOptionsControl_Size_None, Properties.Resources.FilterOptionsControl_Size_Empty,
                string.Format(Properties.Resources.FilterOptionsControl_Size_Tiny, 0, 32), string.Format(Properties.Resources.FilterOptionsControl_Size_Small, 1024),
                string.Format(Properties.Resources.FilterOptionsControl_Size_Medium, 1024, 64 * 1024), string.Format(Properties.Resources.FilterOptionsControl_Size_Large, 64 * 1024),
                string.Format(Properties.Resources.FilterOptionsControl_Size_XLarge, 256 * 1024, 2048 * 1024), string.Format(Properties.Resources.FilterOptionsControl_Size_XXLarge, 2048 * 1024) })
            {
                // Same scheme for size: the eight texts map to enum values 0 through 7 in list
                // order.
                FilterOptionsControl_Size.Items.Add(new ComboBoxItem { Content = text, Tag = (FilterSizeEnum)FilterOptionsControl_Size.Items.Count });
            }
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // Unlike Close, OK leaves the FilterControl width and the column's MinWidth as they
            // are.
            CloseCallback?.Invoke(true);
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            // Close shrinks the FilterControl back to its MinWidth and clears the options column's
            // MinWidth so the column can collapse, then reports false.
            if (this.FilterControl != null)
            {
                this.FilterControl.Width = this.FilterControl.MinWidth;
            }

            if (MainWindow.ThisMainWindow?.DiskStatContent != null)
            {
                MainWindow.ThisMainWindow.DiskStatContent.FilterOptionsControlColumn.MinWidth = 0;
            }

            CloseCallback?.Invoke(false);
        }

        private void Reset_Click(object sender, RequestNavigateEventArgs e)
        {
            // Resets this control's view model and refreshes its UI first, then resets the
            // FilterControl's own state.
            Reset();
            this.FilterControl?.Reset();

            // Reset is wired to a hyperlink's RequestNavigate, and marking it handled keeps the
            // link from navigating anywhere.
            e.Handled = true;
        }

        public void Reset()
        {
            (this.DataContext as FilterVM)?.Reset();

            // Runs after the view-model reset so the hint and combo boxes show the default values.
            UpdateHint();
            UpdateComboBoxes();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            UpdateHint();
            UpdateComboBoxes();
            // The saved-filter list is built on load, after the current filter's values are shown.
            PopulateFilterItems();
        }

        public void UpdateHint()
        {
            if (FilterContext == null) { return; }
            if (FilterOptionsControl_HintForScan != null)
            {
                // Visible only when the selected folder reports IsFolderAnalyzed as false (a null
                // folder or null flag doesn't count) and CheckSubFolders is true. For example, an
                // unanalysed folder with CheckSubFolders false gives Collapsed.
                FilterOptionsControl_HintForScan.Visibility = DiskStatContent?.SelectedFolder?.IsFolderAnalyzed == false && FilterContext.CheckSubFolders
                    ? System.Windows.Visibility.Visible
                    : System.Windows.Visibility.Collapsed;
            }
        }

        private void UpdatePattern()
        {
            if (this.FilterControl != null)
            {
                // Copies the view model's pattern into the FilterControl's text box; a null
                // FilterContext or null pattern sets the text to null.
                this.FilterControl.Filter.Text = FilterContext?.Pattern;
            }
        }

        private void UpdateComboBoxes()
        {
            if (FilterContext == null) { return; }

            if (FilterOptionsControl_DateModified != null)
            {
                // Indexes Items by the enum value, so it relies on the constructor's order; a
                // value at or past the item count throws.
                FilterOptionsControl_DateModified.SelectedItem = FilterOptionsControl_DateModified.Items[(int)FilterContext.DateModified];
            }

            if (FilterOptionsControl_Size != null)
            {
                FilterOptionsControl_Size.SelectedItem = FilterOptionsControl_Size.Items[(int)FilterContext.Size];
            }

            if (FilterOptionsControl_Category != null)
            {
                // The list is rebuilt on every call, and categories whose view-model Name is null
                // are not added.
                List<string> categories = new List<string>() { MelsaRa.DiskStat.WinApp.Properties.Resources.FilterOptionsControl_Category_All };
                foreach (FileCategory fileCategory in AppConfig.UserSettings.FileCategories)
                {
                    FileCategoryVM fileCategoryVM = new FileCategoryVM(fileCategory);
                    if (fileCategoryVM.Name != null)
                    {
                        categories.Add(fileCategoryVM.Name);
                    }
                }

                FilterOptionsControl_Category.ItemsSource = categories;
                // Index 0 is the "All" entry added above, so a stored category at position n in
                // FileCategories shows at n + 1. A category not found falls back to index 0 here.
                int index = FilterContext.FileCategory == null ? -1
                    : AppConfig.UserSettings.FileCategories.GetIndex(FilterContext.FileCategory);
                if (index < 0)
                {
                    index = 0;
                }
                else
                {
                    index++;
                }

                FilterOptionsControl_Category.SelectedIndex = index;
            }

            // Only the matching radio button is checked; any other scope value leaves both buttons
            // as they were.
            if (FilterContext.Scope == FilterScopeEnum.CurrentFolder && FilterOptionsControl_CurrentFolder != null)
            {
                FilterOptionsControl_CurrentFolder.IsChecked = true;
            }
            else if (FilterContext.Scope == FilterScopeEnum.AllSubFolders && FilterOptionsControl_AllSubFolders != null)
            {
                FilterOptionsControl_AllSubFolders.IsChecked = true;
            }
        }

        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A cleared data context is ignored, so the controls keep their last values.
            if (this.DataContext != null)
            {
                UpdateHint();
                UpdateComboBoxes();
            }
        }

        private void FilterOptionsControl_Category_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (FilterContext != null)
            {
                // Index 0 ("All") and -1 (no selection) clear the category; any other index n
                // selects FileCategories item n - 1, so index 3 picks item 2.
                if (FilterOptionsControl_Category.SelectedIndex > 0)
                {
                    FilterContext.FileCategory = AppConfig.UserSettings.FileCategories.GetItem(FilterOptionsControl_Category.SelectedIndex - 1);
                }
                else
                {
                    FilterContext.FileCategory = null;
                }
            }
        }

        private void CurrentFolder_Click(object sender, RoutedEventArgs e)
        {
            if (FilterContext != null)
            {
                FilterContext.Scope = FilterScopeEnum.CurrentFolder;
            }

            // The hint is re-evaluated after every scope click, even when FilterContext is null.
            UpdateHint();
        }

        private void AllSubFolders_Click(object sender, RoutedEventArgs e)
        {
            if (FilterContext != null)
            {
                FilterContext.Scope = FilterScopeEnum.AllSubFolders;
            }

            UpdateHint();
        }

        public void PopulateFilterItems()
        {
            // Only an empty list hides the grid. A null list makes Count null, which is not equal
            // to 0, so the grid is shown and emptied with no items added.
            if (AppConfig.Settings.FilterList?.Count == 0) 
            {
                FilterItemsGrid.Visibility = Visibility.Hidden;
                return; 
            }

            FilterItemsGrid.Visibility = Visibility.Visible; ;
            // Cleared first so repeated calls don't stack duplicate items.
            FilterItems.Children.Clear();
            if (AppConfig.Settings.FilterList != null)
            {
                foreach (Filter filter in AppConfig.Settings.FilterList)
                {
                    // Each saved filter gets its own FilterVM wrapper, separate from this
                    // control's FilterContext.
                    FilterItemControl filterItemControl = new FilterItemControl()
                    {
                        DataContext = new FilterVM(filter)
                    };
                    filterItemControl.SelectFilterCallback = SelectFilterItemCallback;
                    filterItemControl.DeleteFilterCallback = DeleteFilterItemCallback;
                    FilterItems.Children.Add(filterItemControl);
                }
            }
        }

        private void SelectFilterItemCallback(FilterVM filterVM)
        {
            if (filterVM != null)
            {
                // The FilterControl applies the chosen filter, and this control then refreshes its
                // pattern, hint and combo boxes from its FilterContext.
                this.FilterControl?.UpdateCurrentFilter(filterVM); 
                UpdatePattern();
                UpdateHint();
                UpdateComboBoxes();
            }
        }

        private void DeleteFilterItemCallback(FilterVM filterVM)
        {
            if (filterVM != null)
            {
                // After the FilterControl deletes the filter, the same refresh runs so the UI
                // matches whatever filter is now current.
                this.FilterControl?.DeleteFilter(filterVM);
                UpdatePattern();
                UpdateHint();
                UpdateComboBoxes();
            }
        }

        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateSize();
        }

        public void UpdateSize()
        {
            if (this.FilterControl != null && DiskStatContent != null)
            {
                // ActualWidth is 0 until layout has measured the column, so the declared Width's
                // Value is used instead; an unmeasured column declared as 300 gives 300.
                this.FilterControl.Width =  DiskStatContent.FilterOptionsControlColumn.ActualWidth != 0 
                    ? DiskStatContent.FilterOptionsControlColumn.ActualWidth
                    : DiskStatContent.FilterOptionsControlColumn.Width.Value;
            }
        }
    }
}
