/*
 * Drives the filter text box: focusing it opens the shared filter options panel, and Enter, the
 * search button or the panel closing with true runs a search. A search writes the typed text into
 * the panel's FilterVM and copies that into CurrentFilter. When the result has data, it saves a
 * clone in the application's saved filter list, then hands CurrentFilter to UpdateFilterCallback.
 * UserControl_Loaded must run first, since it gives the panel its FilterVM and close callback. A
 * label over the box shows the current filter's description or a default caption.
 */
using MelsaRa.DiskStat.LibEngine.Configuration;
using MelsaRa.DiskStat.LibEngine.DataStructures;
using MelsaRa.DiskStat.WinApp.Main;
using MelsaRa.DiskStat.WinApp.Properties;
using MelsaRa.DiskStat.WinApp.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MelsaRa.DiskStat.WinApp.UI.Controls
{
    public partial class FilterControl : UserControl
    {
        /// <summary>
        /// Null when no main window is available, which is why every use below goes through
        /// null-conditional access.
        /// </summary>
        private Content DiskStatContent => MainWindow.ThisMainWindow?.DiskStatContent;
        private FilterOptionsControl FilterOptionsControl => DiskStatContent?.FilterOptionsControl;
        
        public Action<Filter> UpdateFilterCallback;
        /// <summary>
        /// The same instance is passed to UpdateFilterCallback on every search, while the saved
        /// list receives clones of it.
        /// </summary>
        private Filter CurrentFilter = new Filter();
        private bool HasTextboxFocus;

        public FilterControl()
        {
            InitializeComponent();
            UpdateLabelText();
        }

        private void UpdateLabelText()
        {
            // The label is left alone while the user types or the options panel is open, because
            // it would sit over the box or panel.
            if (!HasTextboxFocus && !IsFilterOptionsControlVisible)
            {
                FilterLabel.Text = CurrentFilter.HasData ? FilterOptionsControl?.FilterContext?.ToString() : Properties.Resources.Navigation_Filter;
                // The label is visible only when the text box is empty, so it works as a
                // placeholder over the box.
                FilterLabel.Visibility = string.IsNullOrEmpty(Filter.Text) ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        private bool IsFilterOptionsControlVisible => DiskStatContent?.IsFilterOptionsControlVisible ?? false;

        private void ShowFilterOptionsControl(bool show)
        {
            DiskStatContent?.ShowFilterOptionsControl(show);
            UpdateLabelText();
        }

        /// <summary>
        /// True means the panel was confirmed, so the search runs after hiding it; false only hides
        /// it.
        /// </summary>
        private void FilterOptionsControlCloseCallback(bool value)
        {
            ShowFilterOptionsControl(false);

            if (value)
            {
                ExecuteSearch();
            }
        }

        private void Filter_GotFocus(object sender, RoutedEventArgs e)
        {
            HasTextboxFocus = true;
            ToggleFilterIcon(true);
            // The label is hidden instead of collapsed, so the layout keeps its space while the
            // box has focus.
            FilterLabel.Visibility = Visibility.Hidden;
            ShowFilterOptionsControl(true);
        }

        private void Filter_LostFocus(object sender, RoutedEventArgs e)
        {
            HasTextboxFocus = false;
            UpdateLabelText();
            CheckForLostFocus();
        }

        private void ToggleFilterIcon(bool showSearch)
        {
            FilterSearch.Visibility = showSearch ? Visibility.Visible : Visibility.Collapsed;
            // Exactly one of the two buttons is visible: search while editing, reset after a
            // filter with data is applied.
            FilterReset.Visibility = !showSearch ? Visibility.Visible : Visibility.Collapsed;
        }

        public void UpdateCurrentFilter(FilterVM filterVM)
        {
            // A null view model leaves CurrentFilter unchanged.
            if (filterVM != null)
            {
                CurrentFilter.DateModified = filterVM.DateModified;
                CurrentFilter.Size = filterVM.Size;
                CurrentFilter.FileCategory = filterVM.FileCategory;
                CurrentFilter.Pattern = filterVM.Pattern;
                CurrentFilter.Scope = filterVM.Scope;
            }
        }

        public void DeleteFilter(FilterVM filterVM)
        {
            // filterVM must not be null, because its Filter is read without a check.
            AppConfig.Settings.FilterList.DeleteFilter(filterVM.Filter);
            FilterOptionsControl?.PopulateFilterItems();
        }

        private void ExecuteSearch()
        {
            if (FilterOptionsControl != null)
            {
                // Cleared here so the UpdateLabelText calls below are not skipped for focus.
                HasTextboxFocus = false;

                if (FilterOptionsControl.FilterContext != null)
                {
                    // The typed text always wins over any pattern set in the panel.
                    FilterOptionsControl.FilterContext.Pattern = Filter.Text;
                }
                
                UpdateCurrentFilter(FilterOptionsControl?.FilterContext);

                UpdateLabelText();

                // Only a filter with data is saved and switches the button to reset, so an empty
                // search adds nothing to the list.
                if (CurrentFilter.HasData)
                {
                    ToggleFilterIcon(false);
                    AppConfig.Settings.FilterList.AddFilter((Filter)CurrentFilter.Clone());
                    FilterOptionsControl?.PopulateFilterItems();
                }

                ShowFilterOptionsControl(false);
                UpdateFilterCallback?.Invoke(CurrentFilter);
                UpdateLabelText();
                // Removing focus raises Filter_LostFocus, so the box returns to its unfocused
                // label state.
                ClearFocus(Filter);
            }
        }

        private void ClearFocus(FrameworkElement frameworkElement)
        {
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(frameworkElement), null);
            Keyboard.ClearFocus();
        }

        public void Reset()
        {
            // Only the text and icon are reset here; CurrentFilter is passed to the callback as it
            // stands.
            Filter.Text = string.Empty;
            ToggleFilterIcon(true);
            UpdateFilterCallback?.Invoke(CurrentFilter);
            UpdateLabelText();
        }

        private void FilterSearch_Click(object sender, RoutedEventArgs e)
        {
            ExecuteSearch();
        }

        private void FilterReset_Click(object sender, RoutedEventArgs e)
        {
            // The options panel is reset before this control, so its state is already cleared when
            // Reset notifies the callback.
            DiskStatContent?.FilterOptionsControl.Reset();
            Reset();
        }

        private void Filter_KeyDown(object sender, KeyEventArgs e)
        {
            // Return and Enter are the same key value in WPF, so either name matches the same key.
            if (e.Key == Key.Return || e.Key == Key.Enter)
            {
                ExecuteSearch();
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (DiskStatContent != null)
            {
                DiskStatContent.FilterOptionsControl.DataContext = new FilterVM(CurrentFilter);
                DiskStatContent.FilterOptionsControl.CloseCallback = FilterOptionsControlCloseCallback;
            }
        }

        private void FilterOptionsControl_LostFocus(object sender, RoutedEventArgs e)
        {
            CheckForLostFocus();
        }

        private void CheckForLostFocus()
        {
        }
    }
}
