/*
 * Shows the folder navigation strip: a row of clickable items for the current folder and its
 * ancestors, an editable path box with folder suggestions, back/forward/up buttons, start/stop
 * scan buttons and a filter control. Each part works through the FolderNavigation property, which
 * must be set before UpdatePath does anything. It supplies the current folder, the history index
 * and count, and the callbacks that items and the path box hand their requests to. Scan and filter
 * requests go to MainWindow.ThisMainWindow instead.
 */
using MelsaRa.DiskStat.LibEngine.DataStructures;
using MelsaRa.DiskStat.LibUI;
using MelsaRa.DiskStat.WinApp.Logic.Navigation;
using MelsaRa.DiskStat.WinApp.Main;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MelsaRa.DiskStat.WinApp.UI.Controls
{
    // inserted not in the folders structure

    /// <summary>
    /// Interaction logic for NavigationBar.xaml
    /// </summary>
    public partial class NavigationBar : UserControl
    {
        /// <summary>
        /// Last filter received from FilterControl, kept after it is passed on to the main window's
        /// content.
        /// </summary>
        Filter Filter;

        public NavigationBar()
        {
            InitializeComponent();
        }

        public FolderNavigation FolderNavigation { get; set; }

        public void UpdatePath(FileObject newFolder)
        {
            if (FolderNavigation == null)
                return;

            // Clearing first means each call rebuilds the strip from nothing, so items from the
            // previous folder never remain.
            NavigationBarControl.Children.Clear();

            FolderNavigation.CurrentFileObject = newFolder;

            if (FolderNavigation.CurrentFileObject?.IconPath != null)
                Icon.Source = FolderNavigation.CurrentFileObject.IconPath;

            // Walks up through Parent and stops before a root object or null, so the root itself
            // never gets an item. Inserting at index 0 reverses the walk: for folder C with parent
            // B, whose parent A sits under the root, the strip reads A, B, C.
            for (var f = newFolder; f != null && !f.IsRoot; f = f.Parent)
            {
                var item = new NavigationBarItem { DataContext = f };
                // Combining the item's delegate with the navigation's callback makes a click
                // inside the item reach FolderNavigation.
                item.UpdatePathEventCallback = item.UpdatePathEventCallback + FolderNavigation.UpdatePathEventCallback;

                NavigationBarControl.Children.Insert(0, item);
            }
        }

        void NavigationBarControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Clicking the strip switches to edit mode: the box shows the current folder's full
            // name, or is empty when there is none.
            NavigationBarInput.Text = FolderNavigation?.CurrentFileObject?.FullName ?? string.Empty;
            NavigationBarControl.Visibility = Visibility.Hidden;
            NavigationBarInput.Visibility = Visibility.Visible;
            NavigationBarInput.SetFocus();
        }

        void NavigationBarInput_LostFocus(object sender, RoutedEventArgs e)
        {
            UpdateLostFocus();
        }

        void UpdateLostFocus()
        {
            NavigationBarControl.Visibility = Visibility.Visible;
            NavigationBarInput.Visibility = Visibility.Hidden;
        }

        void NavigationBarInput_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            UpdateLostFocus();
        }

        void NavigationBarInput_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter || e.Key == Key.Return)
            {
                // Only a true result from PathUpdatedCallback leaves edit mode. A false result or
                // a missing callback keeps focus in the box so the text can be corrected.
                if (FolderNavigation?.PathUpdatedCallback?.Invoke(NavigationBarInputText) == true)
                {
                    UpdateLostFocus();
                    return;
                }

                NavigationBarInput.SetFocus();
            }
        }

        /// <summary>
        /// Environment variables such as %USERPROFILE% are expanded before the text is used for
        /// navigation or suggestions.
        /// </summary>
        private string NavigationBarInputText => Environment.ExpandEnvironmentVariables(NavigationBarInput.Text);

        void NavigationBarInput_Populating(object sender, PopulatingEventArgs e)
        {
            var txt = NavigationBarInputText;
            string oldpath;
            // Rooted text is the starting path itself, and other text starts from its directory
            // part. The loop then climbs to the nearest existing directory. For "C:\Us" it climbs
            // to "C:\" and suggests from there. Typing "C:\Users" when it exists makes path equal
            // oldpath, so no suggestions are offered.
            if (System.IO.Path.IsPathRooted(txt))
            {
                oldpath = txt;
            }
            else
            {
                 oldpath = System.IO.Path.GetDirectoryName(txt);
            }
            string path = oldpath;
            while (!String.IsNullOrEmpty(path) == true && System.IO.Directory.Exists(path) == false )
            {
                path = System.IO.Path.GetDirectoryName(path);
            }
            if (String.IsNullOrEmpty(path) || path == oldpath)
                return;

            var files = Logic.FileObjectCollection.FindFiles(path);

            if (files!=null)
            {
                var matchingFiles = new List<string>();

                // Only entries beginning with the typed text are kept, compared case-insensitively
                // under the current culture. If FindFiles returns null, the suggestions are left
                // unchanged.
                foreach (var f in files)
                    if (f.StartsWith(txt, StringComparison.CurrentCultureIgnoreCase))
                        matchingFiles.Add(f);

                NavigationBarInput.ItemsSource = matchingFiles;
                NavigationBarInput.PopulateComplete();
            }
        }

        void Navigation_Back_Click(object sender, RoutedEventArgs e)
        {
            FolderNavigation?.Navigate(FolderNavigation.NavigationType.Back);
        }

        void Navigation_Forward_Click(object sender, RoutedEventArgs e)
        {
            FolderNavigation?.Navigate(FolderNavigation.NavigationType.Forward);
        }

        void Navigation_Up_Click(object sender, RoutedEventArgs e)
        {
            FolderNavigation?.Navigate(FolderNavigation.NavigationType.Up);
        }

        public void UpdateNavigationButtons()
        {
            // With FolderNavigation null, the lifted comparisons give false, so all three buttons
            // are disabled.
            Navigation_Back.IsEnabled = FolderNavigation?.FolderHistoryIndex > 0;
            // Forward needs the index within 0 to count minus 2: index 1 of 3 enables it, while
            // index 2 of 3 does not.
            Navigation_Forward.IsEnabled = FolderNavigation?.FolderHistoryIndex >= 0 && FolderNavigation?.FolderHistoryIndex < FolderNavigation?.FolderHistoryCount - 1;
            // Up requires a non-root parent, matching the strip, which never shows the root.
            Navigation_Up.IsEnabled = FolderNavigation?.CurrentFileObject != null && FolderNavigation?.CurrentFileObject.Parent != null && !FolderNavigation.CurrentFileObject.Parent.IsRoot;
        }

        void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            UpdateNavigationButtons();

            FilterControl.UpdateFilterCallback = FilterControl_UpdateFilterCallback;
        }

        private void FilterControl_UpdateFilterCallback(Filter filter)
        {
            Filter = filter;

            MainWindow.ThisMainWindow?.DiskStatContent.SetFilter(Filter);
        }

        public void StartButtonClick()
        {
            MainWindow.ThisMainWindow?.StartScan(null);
        }

        public void StopButtonClick()
        {
            // Stop is disabled before the cancel request and stays disabled until UpdateButtons
            // sets it again from the scan state.
            StopButton.IsEnabled = false;
            MainWindow.ThisMainWindow?.CancelAnalysis();
        }
        void StartButton_Click(object sender, RoutedEventArgs e)
        {
            StartButtonClick();
        }

        void StopButton_Click(object sender, RoutedEventArgs e)
        {
            StopButtonClick();
        }

        public void UpdateButtons()
        {
            // Start and Stop are always opposite, both in whether they are enabled and in whether
            // they are visible.
            bool running = FileObject.IsAnyScanRunningOrScheduled;
            StartButton.IsEnabled = !running;
            StopButton.IsEnabled = running;

            StartButton.Visibility = !running ? Visibility.Visible : Visibility.Hidden;
            StopButton.Visibility = running ? Visibility.Visible : Visibility.Hidden;
        }
    }
}
