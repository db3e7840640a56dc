/*
 * Modal dialog that refreshes its button state once loaded and again whenever a removal-type
 * option is clicked; only the OK button reports acceptance to the caller.
 */
using System.Windows;

namespace MelsaRa.DiskStat.WinApp.Dialogs
{
    public partial class ScrExportDialog : Window
    {
        public ScrExportDialog()
        {
            InitializeComponent();

            Shared.Lib.UI.Support.CenteredWindow.Set(this);
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult to true is what makes ShowDialog return true to the caller.
            this.DialogResult = true;

            this.Close();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            // DialogResult is left unset here, so ShowDialog returns false.
            this.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Button state is first computed on Loaded, after the window's content has been built.
            Init();
        }

        private void Init()
        {
            UpdateButtons();
        }

        private void UpdateButtons()
        {
        }

        private void RemovalType_CurrentUser_Click(object sender, RoutedEventArgs e)
        {
            // Each removal-type click re-runs UpdateButtons so the buttons follow the chosen
            // option.
            UpdateButtons();
        }

        private void RemovalType_AllUsers_Click(object sender, RoutedEventArgs e)
        {
            UpdateButtons();
        }

        private void RemovalType_Machine_Click(object sender, RoutedEventArgs e)
        {
            UpdateButtons();
        }
    }
}
