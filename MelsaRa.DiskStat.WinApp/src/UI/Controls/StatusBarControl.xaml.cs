/*
 * A status bar control with three mutually exclusive bars chosen by the nullable
 * IsUpdateAvailable: normal when null, "no update" when false, "update available" when true.
 * Changing the dependency property always reruns UpdateStatus through its callback. Show fills in
 * the visible and selected item counts and the marked-item summary, which it reads from
 * FileObject's static counters, and then makes the control visible. Hide keeps its layout space.
 * The remaining handlers open the product pages in a browser.
 */
using System;
using System.Windows.Input;
using System.Windows.Navigation;
using MelsaRa.DiskStat.WinApp.Properties;
using MelsaRa.Shared.Lib.UI.Converter;
using MelsaRa.Shared.Lib.UI.Support;
using UserControl = System.Windows.Controls.UserControl;
using Visibility = System.Windows.Visibility;

namespace MelsaRa.DiskStat.WinApp.UI.Controls
{
    /// <summary>
    /// Interaction logic for StatusBarControl.xaml
    /// </summary>
    public partial class StatusBarControl : UserControl
    {
        public StatusBarControl()
        {
            InitializeComponent();
            // The named bars exist only after InitializeComponent. At this point IsUpdateAvailable
            // still has its default of null, so the normal bar is shown.
            UpdateStatus();
        }

        /// <summary>
        /// The default of null means "unknown" and selects the normal bar. The callback runs on
        /// every change, wherever the value comes from.
        /// </summary>
        public static readonly System.Windows.DependencyProperty IsUpdateAvailableProperty = System.Windows.DependencyProperty.Register(nameof(IsUpdateAvailable), typeof(bool?), typeof(StatusBarControl),
            new System.Windows.PropertyMetadata(null, (d, e) => ((StatusBarControl)d).UpdateStatus()));

        public bool? IsUpdateAvailable
        {
            get => (bool?) GetValue(IsUpdateAvailableProperty);
            set
            {
                // The property's callback updates the bars, also for a value set by a binding or a
                // style.
                SetValue(IsUpdateAvailableProperty, value);
            }
        }

        private void UpdateStatus()
        {
            var updateAvailable = IsUpdateAvailable;
            if (updateAvailable == null)
            {
                StatusBar_Normal.Visibility = Visibility.Visible;
                StatusBar_UpdateNotAvailable.Visibility = Visibility.Collapsed;
                StatusBar_UpdateAvailable.Visibility = Visibility.Collapsed;
            }
            else
            {
                StatusBar_Normal.Visibility = Visibility.Collapsed;
                // Both of these comparisons are needed because the value is still nullable here.
                // Exactly one of the two update bars becomes visible.
                StatusBar_UpdateNotAvailable.Visibility = updateAvailable == false ? Visibility.Visible : Visibility.Collapsed;
                StatusBar_UpdateAvailable.Visibility = updateAvailable == true ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// 0 and 1 both use the singular text. The texts hold no placeholder, so the formatted
        /// number follows the text.
        /// </summary>
        private string FormatDependingOnNumber(string text1, string textN, long number)
        {
            // For example, number 5 gives textN, a space, then the formatted 5.
            return $"{(number <= 1 ? text1 : textN)} {Converter.PrettyNumberConverter(number)}";
        }

        /// <summary>
        /// A null or zero count hides that part entirely, so FormatDependingOnNumber only ever
        /// receives numbers of 1 or more from here.
        /// </summary>
        public void Show(long? visibleElements, long? selectedElements)
        {
            if (visibleElements != null && visibleElements > 0)
            {
                VisibleItems.Visibility = Visibility.Visible;
                VisibleItemsText.Text = FormatDependingOnNumber(Properties.Resources.StatusBar_Items_1, Properties.Resources.StatusBar_Items_N, visibleElements.Value);
            }
            else
            {
                VisibleItems.Visibility = Visibility.Collapsed;
            }

            if (selectedElements != null && selectedElements > 0)
            {
                SelectedItems.Visibility = Visibility.Visible;
                SelectedItemsText.Text = FormatDependingOnNumber(Properties.Resources.StatusBar_SelectedItems_1, Properties.Resources.StatusBar_SelectedItems_N, selectedElements.Value);
            }
            else
            {
                SelectedItems.Visibility = Visibility.Collapsed;
            }

            // The marked figures are read again on every Show, so they match FileObject's counters
            // at the time of the call.
            ShowMarkedElements();

            // This undoes Hide, which sets Hidden rather than Collapsed.
            Visibility = Visibility.Visible;
        }

        private void ShowMarkedElements()
        {
            if (FileObject.MarkedCount > 0)
            {
                MarkedItems.Visibility = Visibility.Visible;

                // The separator goes only between parts that are present. For example, 0 volumes,
                // 2 folders and 3 files give the folders text, the separator, then the files text,
                // with no leading separator.
                var combination = "";

                if (FileObject.MarkedVolumesCount > 0)
                {
                    combination = FormatDependingOnNumber(Properties.Resources.StatusBar_VolumesMarked_1, Properties.Resources.StatusBar_VolumesMarked_N, FileObject.MarkedVolumesCount);
                }

                if (FileObject.MarkedFoldersCount > 0)
                {
                    combination += (combination.Length > 0 ? Properties.Resources.StatusBar_ItemsMarked_Separator : "") + FormatDependingOnNumber(Properties.Resources.StatusBar_FoldersMarked_1, Properties.Resources.StatusBar_FoldersMarked_N, FileObject.MarkedFoldersCount);
                }

                if (FileObject.MarkedFilesCount > 0)
                {
                    combination += (combination.Length > 0 ? Properties.Resources.StatusBar_ItemsMarked_Separator : "") + FormatDependingOnNumber(Properties.Resources.StatusBar_FilesMarked_1, Properties.Resources.StatusBar_FilesMarked_N, FileObject.MarkedFilesCount);
                }

                MarkedItemsText.Text = $"{Properties.Resources.StatusBar_ItemsMarked} {combination}";

                var size = FileObject.MarkedFilesSize;

                // The ulong cast happens only after the size is known to be positive.
                if (size > 0)
                {
                    // When MarkedStatsOnlyMinimum is set, the size follows the minimum text.
                    MarkedSizeText.Text = FileObject.MarkedStatsOnlyMinimum ? $"{Properties.Resources.StatusBar_MinSelected} {Converter.ConvertBytes((ulong)size)}" : Converter.ConvertBytes((ulong)size);
                    MarkedSizeText.Visibility = Visibility.Visible;
                    MarkedSizeSeparator.Visibility = Visibility.Visible;
                }
                else
                {
                    MarkedSizeText.Visibility = Visibility.Collapsed;
                    MarkedSizeSeparator.Visibility = Visibility.Collapsed;
                }
            }
            else
            {
                MarkedItems.Visibility = Visibility.Collapsed;
            }
        }

        public void Hide()
        {
            // Hidden keeps the bar's space in the layout, so the window does not shift when it is
            // shown again.
            Visibility = Visibility.Hidden;
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            CheckForUpdatedVersion();
            // Marking the event handled means the hyperlink's own target is not used. The
            // check-for-update address opened above is used instead.
            e.Handled = true;
        }

        private void Hyperlink_RequestNavigate_Homepage(object sender, RequestNavigateEventArgs e)
        {
            Browser.OpenBrowser(ProductURI.HomeURI);
            e.Handled = true;
        }

        private void StatusBar_UpdateAvailable_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Browser.OpenBrowser(ProductURI.UpdateURI);
        }

        private static void CheckForUpdatedVersion()
        {
            Browser.OpenBrowser(ProductURI.CheckForUpdatedVersionURI);
        }
    }
}
