/*
 * Shows a centered notice window whose close button ends it with DialogResult true, so ShowDialog
 * returns true.
 */
using System.Windows;
using MelsaRa.Shared.Lib.UI.Support;

namespace MelsaRa.DiskStat.WinApp.Dialogs
{
    /// <summary>
    /// Interactionslogik für DoNotShowAgain.xaml
    /// </summary>
    public partial class DoNotShowAgainDialog
    {
        public DoNotShowAgainDialog()
        {
            InitializeComponent();
            CenteredWindow.Set(this);
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }
    }
}
