using System.Threading;
using System.Windows;
using MelsaRa.DiskStat.WinApp.Annotations;
using MelsaRa.DiskStat.WinApp.Main;
using MelsaRa.DiskStat.WinApp.Properties;
using MelsaRa.Shared.Lib.UI.Support;

namespace MelsaRa.DiskStat.WinApp.Dialogs
{
    /// <summary>
    ///     Interaktionslogik für ProgressDialog.xaml
    /// </summary>
    public partial class ProgressDialog
    {
        #region Objects / Variables

        /// <summary>
        ///     Cancellationtoken for the Progress dialog in order to cancel it
        /// </summary>
        private CancellationTokenSource CancellationToken;

        #endregion

        #region Constructor

        /// <summary>
        ///     Constructor
        /// </summary>
        public ProgressDialog([NotNull] string title, [CanBeNull] CancellationTokenSource cancellationToken)
        {
            InitializeComponent();

            CenteredWindow.Set(this);

            this.Title = title;
            // May be null; Cancel then only disables its button.
            this.CancellationToken = cancellationToken;
        }

        #endregion

        #region Functions

        /// <summary>
        ///     Set a text to the progress dialog
        /// </summary>
        public void SetText(string text)
        {
            // WPF controls are bound to the UI thread, so callers on worker threads must marshal
            // to it.
            this.ExplanationText.Text = text;
        }

        /// <summary>
        ///     Update the state
        /// </summary>
        public void UpdateProgress(ProgressState progressState)
        {
            // Final-state texts come from the database dump resources, whichever operation runs.
            if (progressState.State == ProgressState.StateType.Finished)
            {
                SetText(Properties.Resources.Database_DumpToFile_Finished);

                // On success the bar stays visible and full; on failure or cancel it is hidden.
                Stop(false);
            }
            else if (progressState.State == ProgressState.StateType.Failed)
            {
                SetText(Properties.Resources.Database_DumpToFile_Failed);

                Stop(true);
            }
            else if (progressState.State == ProgressState.StateType.Cancelled)
            {
                SetText(Properties.Resources.Database_DumpToFile_Finished_Cancelled);

                Stop(true);
            }
            else
            {
                // Maximum only grows. After 100, a later MaxValue of 80 leaves it at 100.
                if (progressState.MaxValue > this.ProgressBar.Maximum)
                {
                    this.ProgressBar.Maximum = progressState.MaxValue;
                }

                // ProgressBar coerces Value into the range Minimum to Maximum.
                this.ProgressBar.Value = progressState.CurrentValue;
            }
        }

        /// <summary>
        ///     Stop showing the progress
        /// </summary>
        public void Stop(bool hideProgressBar)
        {
            // Fill the bar so the end state reads as complete.
            this.ProgressBar.Value = this.ProgressBar.Maximum;

            if (hideProgressBar)
            {
                this.ProgressBar.Visibility = Visibility.Collapsed;
            }
                
            // Swap Cancel for OK. Every outcome, including failure and cancel, then reloads the
            // main window's virtual drives.
            UpdateButtons(false);

            // Refresh virtual drives
            MainWindow.ThisMainWindow?.LoadVirtualDrives();
        }

        #endregion

        #region OK/Cancel buttons

        /// <summary>
        ///     Ok button has been pressed
        /// </summary>
        private void OK_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        ///     Cancel button has bee pressed
        /// </summary>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // The dialog stays open until the operation reports a final state through
            // UpdateProgress, which brings up OK.
            this.CancelButton.IsEnabled = false;
            this.CancellationToken?.Cancel();
        }

        #endregion

        #region Private Functions

        /// <summary>
        ///     Init
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Init();
        }

        /// <summary>
        ///     Init this instance (after Loaded)
        /// </summary>
        private void Init()
        {
            // Start with Cancel only; OK appears after Stop.
            UpdateButtons(true);
        }

        /// <summary>
        ///     Update the buttons
        /// </summary>
        private void UpdateButtons(bool cancelVisible)
        {
            this.OKButton.Visibility = cancelVisible ? Visibility.Collapsed : Visibility.Visible;
            this.CancelButton.Visibility = cancelVisible ? Visibility.Visible : Visibility.Collapsed;
        }

        #endregion

        /// <summary>
        ///     Class that holds the state of a progress bar
        /// </summary>
        public class ProgressState
        {
            /// <summary>
            ///     Possible states
            /// </summary>
            public enum StateType
            {
                /// <summary>
                /// Any non-final state only updates the bar values.
                /// </summary>
                Running,
                Finished,
                Cancelled,
                Failed
            }

            /// <summary>
            ///     The state type
            /// </summary>
            public StateType State { get; set; }

            /// <summary>
            ///     Maximum value
            /// </summary>
            public long MaxValue { get; set; }

            /// <summary>
            ///     Current value
            /// </summary>
            public long CurrentValue { get; set; }
        }
    }
}
