/*
 * Placeholder and progress panel shown in place of scan results. Changes to HasData, DataCount or
 * IsProcessing re-run UpdateVisibility, which either hides the control because there is data to
 * show or selects one of the state tabs. Start, UpdateProgress and End queue their UI work through
 * Dispatcher.BeginInvoke, so they can be called from any thread. The buttons start or stop a scan
 * through MainWindow.ThisMainWindow. The cancel button only sets IsCancelled, which callers must
 * poll. When IsStatic is set, the buttons and progress bar are hidden.
 */
using System.Windows;
using System.Windows.Controls;
using MelsaRa.DiskStat.WinApp.Main;

namespace MelsaRa.DiskStat.WinApp.UI.Controls
{
    /// <summary>
    /// Interaktionslogik für ScanProgressControl.xaml
    /// </summary>
    public partial class ScanProgressControl
    {
        #region Inits

        /// <summary>
        /// These properties have no change callback, so changing IsStatic or IsFolder alone does
        /// not re-evaluate the shown state until HasData, DataCount or IsProcessing changes.
        /// </summary>
        public static readonly DependencyProperty IsAccessibleProperty =
            DependencyProperty.Register(nameof(IsAccessible), typeof(bool), typeof(ScanProgressControl));

        public static readonly DependencyProperty IsFolderProperty =
            DependencyProperty.Register(nameof(IsFolder), typeof(bool), typeof(ScanProgressControl));

        public static readonly DependencyProperty IsDuplicatesProperty =
            DependencyProperty.Register(nameof(IsDuplicates), typeof(bool), typeof(ScanProgressControl));

        public static readonly DependencyProperty IsStaticProperty =
            DependencyProperty.Register(nameof(IsStatic), typeof(bool), typeof(ScanProgressControl));

        public static readonly DependencyProperty UseVolumeOrSubRootProperty =
            DependencyProperty.Register(nameof(UseVolumeOrSubRoot), typeof(bool), typeof(ScanProgressControl));

        public static readonly DependencyProperty DataTitleProperty =
            DependencyProperty.Register(nameof(DataTitle), typeof(string), typeof(ScanProgressControl));

        public static readonly DependencyProperty DataTextProperty =
            DependencyProperty.Register(nameof(DataText), typeof(string), typeof(ScanProgressControl));

        public static readonly DependencyProperty DataIconPathProperty =
            DependencyProperty.Register(nameof(DataIconPath), typeof(DataTemplate), typeof(ScanProgressControl));

		/// <summary>
		/// HasData, DataCount and IsProcessing share one callback, so a change to any of them
		/// re-evaluates which state is shown.
		/// </summary>
		public static readonly DependencyProperty HasDataProperty =
			DependencyProperty.Register(nameof(HasData), typeof(bool), typeof(ScanProgressControl),
				new PropertyMetadata(OnVisibilityChangedCallBack));

		public static readonly DependencyProperty DataCountProperty =
			DependencyProperty.Register(nameof(DataCount), typeof(long), typeof(ScanProgressControl),
				new PropertyMetadata(OnVisibilityChangedCallBack));

        public static readonly DependencyProperty ProcessingTitleProperty =
            DependencyProperty.Register(nameof(ProcessingTitle), typeof(string), typeof(ScanProgressControl));

        public static readonly DependencyProperty ProcessingTextProperty =
            DependencyProperty.Register(nameof(ProcessingText), typeof(string), typeof(ScanProgressControl));

        public static readonly DependencyProperty ProcessingIconPathProperty =
            DependencyProperty.Register(nameof(ProcessingIconPath), typeof(DataTemplate), typeof(ScanProgressControl));

        public static readonly DependencyProperty IsProcessingProperty =
            DependencyProperty.Register(nameof(IsProcessing), typeof(bool), typeof(ScanProgressControl),
                new PropertyMetadata(OnVisibilityChangedCallBack));

        public bool IsAccessible
        {
            get => (bool)GetValue(IsAccessibleProperty);
            set => SetValue(IsAccessibleProperty, value);
        }

        public bool IsFolder
        {
            get => (bool)GetValue(IsFolderProperty);
            set => SetValue(IsFolderProperty, value);
        }

        public bool IsDuplicates
        {
            get => (bool)GetValue(IsDuplicatesProperty);
            set => SetValue(IsDuplicatesProperty, value);
        }

        public bool IsStatic
        {
            get => (bool)GetValue(IsStaticProperty);
            set => SetValue(IsStaticProperty, value);
        }

        public bool UseVolumeOrSubRoot
        {
            get => (bool)GetValue(UseVolumeOrSubRootProperty);
            set => SetValue(UseVolumeOrSubRootProperty, value);
        }

        public string DataTitle
        {
            get => (string)GetValue(DataTitleProperty);
            set => SetValue(DataTitleProperty, value);
        }

        public string DataText
        {
            get => (string)GetValue(DataTextProperty);
            set => SetValue(DataTextProperty, value);
        }

        public DataTemplate DataIconPath
        {
            get => (DataTemplate)GetValue(DataIconPathProperty);
            set => SetValue(DataIconPathProperty, value);
        }

        public bool HasData
        {
            get => (bool)GetValue(HasDataProperty);
            set => SetValue(HasDataProperty, value);
        }

        public long DataCount
        {
            get => (long)GetValue(DataCountProperty);
            set => SetValue(DataCountProperty, value);
        }

        public string ProcessingTitle
        {
            get => (string)GetValue(ProcessingTitleProperty);
            set => SetValue(ProcessingTitleProperty, value);
        }

        public string ProcessingText
        {
            get => (string)GetValue(ProcessingTextProperty);
            set => SetValue(ProcessingTextProperty, value);
        }

        public DataTemplate ProcessingIconPath
        {
            get => (DataTemplate)GetValue(ProcessingIconPathProperty);
            set => SetValue(ProcessingIconPathProperty, value);
        }

        public bool IsProcessing
        {
            get => (bool)GetValue(IsProcessingProperty);
            set => SetValue(IsProcessingProperty, value);
        }

        /// <summary>
        /// Forwards the static property callback to the instance; the as-cast ignores senders of
        /// any other type.
        /// </summary>
        private static void OnVisibilityChangedCallBack(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            (sender as ScanProgressControl)?.UpdateVisibility();
        }

        #endregion

        #region Init

        public ScanProgressControl()
        {
            InitializeComponent();

            // With every property at its default (false or 0), this selects the not-analyzed tab
            // and makes the control visible.
            UpdateVisibility();
        }

        #endregion

        #region Control

        /// <summary>
        /// Runs whenever visibility changes. A static control hides all its actions. Otherwise
        /// Start or Stop is shown according to the global scan state, Cancel appears only for
        /// duplicate scans, and the bar is indeterminate unless IsDuplicates is set, where a
        /// percent is expected.
        /// </summary>
        private void UpdateControls()
        {
            if (IsStatic)
            {
                StartButton.Visibility = Visibility.Hidden;
                StopButton.Visibility = Visibility.Hidden;
                CancelButton.Visibility = Visibility.Hidden;
                ProgressBar.Visibility = Visibility.Hidden;
            }
            else
            {
                IsStartButtonEnabled = !FileObject.IsAnyScanRunningOrScheduled;
                CancelButton.Visibility = IsDuplicates ? Visibility.Visible : Visibility.Hidden;
                ProgressBar.IsIndeterminate = !IsDuplicates;
            }
        }

        /// <summary>
        /// Sets visibility directly and bypasses the state logic; the next change to a callback
        /// property may override it.
        /// </summary>
        public void UpdateVisibility(bool visible)
        {
			Visibility = visible ? Visibility.Visible : Visibility.Hidden;
		}

        /// <summary>
        /// Trace: not static, IsProcessing true, HasData true, DataCount 5 gives the processing
        /// tab. With IsProcessing false instead, the control is hidden. Static, HasData true,
        /// DataCount 0, IsFolder true gives the empty-folder tab. A static control never shows the
        /// processing tab.
        /// </summary>
        protected virtual void UpdateVisibility()
        {
            // If the tree is not processing (a static control ignores processing) and we found any data, the data presentation is shown, so this control is hidden
            if ((IsStatic || !IsProcessing) && HasData && DataCount > 0)
            {
                // Hidden rather than Collapsed, so the control keeps its layout space.
                Visibility = Visibility.Hidden;
            }
            else
            {
                // Init is at the not analyzed state
                if (IsStatic)
                {
                    if (!HasData)
                    {
                        TabItem_NotAnalyzed.IsSelected = true;
                    } 
                    else if (DataCount == 0)
                    {
                        // Now check if the data is empty because we got no folder at all or if there is a tree but no data (dups of folders for instance)
                        if (IsFolder)
                        {
                            TabItem_EmptyFolder.IsSelected = true;
                        }
                        else
                        {
                            TabItem_NoData.IsSelected = true;
                        }
                    }
                }
                // Last we have one state when there is nothing to present, then we skip data and show one of three other states
                else if (IsProcessing)
                {
                    TabItem_IsProcessing.IsSelected = true;
                }
                else
                {
                    if (!HasData)
                    {
                        TabItem_NotAnalyzed.IsSelected = true;
                    }
                    else if (DataCount == 0)
                    {
                        // Now check if the data is empty because we got no folder at all or if there is a tree but no data (dups of folders for instance)
                        if (IsFolder)
                        {
                            TabItem_EmptyFolder.IsSelected = true;
                        }
                        else
                        {
                            TabItem_NoData.IsSelected = true;
                        }
                    }
                }

                // Every path that reaches this point shows the control with the tab just selected,
                // or the previously selected tab if none applied.
                Visibility = Visibility.Visible;
            }

        }
        #endregion

        #region Progress handling

        public void Start()
        {
            // Reset synchronously so a caller polling right after Start already sees false; the UI
            // reset is only queued.
            IsCancelled = false;
            Dispatcher.BeginInvoke(() =>
            {
                CancelButton.IsEnabled = true;
                // Cleared before UpdateProgress(0); zero would pass that method's reset test
                // anyway.
                LastPercent = 0;
                ProgressText.Text = string.Empty;
                UpdateProgress(0);
                ProgressBar.IsIndeterminate = true;
            });
        }

        public void End()
        {
            Dispatcher.BeginInvoke(() =>
            {
                try
                {
                    // Collapsed, unlike the Hidden used by UpdateVisibility, so the control gives
                    // up its layout space; any exception here is swallowed.
                    Visibility = Visibility.Collapsed;
                }
                catch
                {
                }
            });
        }

        // Store lastpercent, so we can prevent
        // percent to jump downwards
        private double LastPercent;

        /// <summary>
        /// Accepts only rising values or a reset at or below zero. Example: after 40, a 35 is
        /// ignored; 0.5 shows an indeterminate bar at 0 and leaves the text unchanged; 42.6 sets
        /// the bar to 42.6 and the text to "43%".
        /// </summary>
        public void UpdateProgress(double percent)
        {
            Dispatcher.BeginInvoke(() =>
            {
                // The check runs on the UI thread, so LastPercent is only read and written there.
                if (percent > LastPercent || percent <= 0)
                {
                    LastPercent = percent;

                    // Intermediate progress until we have
                    // at, least 1% progress
                    if (percent < 1)
                    {
                        ProgressBar.Value = 0;
                        ProgressBar.IsIndeterminate = true;
                        return;
                    }

                    ProgressBar.IsIndeterminate = false;
                    ProgressBar.Value = percent;
                    ProgressText.Text = $"{percent:0}%";
                }
            });
        }

        /// <summary>
        /// Set by the cancel button and cleared by Start; no event is raised, so the running work
        /// has to read it.
        /// </summary>
        public bool IsCancelled
        {
            get; private set;
        }

        /// <summary>
        /// Start and Stop are kept mutually exclusive: exactly one is enabled and visible, and the
        /// other is disabled and collapsed.
        /// </summary>
        public bool IsStartButtonEnabled
        {
            get => StartButton.IsEnabled;
            set
            {
                StartButton.IsEnabled = value;
                StartButton.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                StopButton.IsEnabled = !value;
                StopButton.Visibility = !value ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Disabled so repeated clicks do nothing until Start enables it again.
            CancelButton.IsEnabled = false;
            IsCancelled = true;
        }

        private void StartButton_Click(object sender, RoutedEventArgs e)
        {
            // Swaps to the Stop button at once, before the scan is requested, passing this
            // control's duplicates and root-scope flags.
            IsStartButtonEnabled = false;
            MainWindow.ThisMainWindow?.StartScan(null, IsDuplicates, UseVolumeOrSubRoot);
        }


        private void StopButton_Click(object sender, RoutedEventArgs e)
        {
            // Disabled after one click; the actual stop is handled by the main window's
            // CancelAnalysis.
            StopButton.IsEnabled = false;
            MainWindow.ThisMainWindow?.CancelAnalysis();
        }

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Refreshes the buttons on each visibility change because the global scan state may
            // have changed while the control was not shown.
            UpdateControls();
        }

        #endregion
    }
}
