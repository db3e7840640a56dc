/*
 * Shows the license text from an embedded resource in one of two modes, chosen by the constructor
 * flag. In accept mode, ticking a checkbox enables Accept, and Accept or Deny returns true or
 * false through DialogResult. In read-only mode only an OK button shows, which closes the window.
 * The text is loaded and buttons are set on Loaded, after construction.
 */
using MelsaRa.Shared.Lib.Controls.MetroWindow.Extensions;
using MelsaRa.Shared.Lib.UI.Support;
using System;
using System.IO;
using System.Windows;

namespace MelsaRa.DiskStat.WinApp.Dialogs
{
    public partial class EULADialog : Window
    {

        /// <summary>
        /// Fixed at construction; InitWindow reads it to pick which controls stay visible.
        /// </summary>
        private readonly bool ShowEULAOnly = false;

        public EULADialog(bool showEULAOnly = false)
        {
            ShowEULAOnly = showEULAOnly;
            InitializeComponent();
            CenteredWindow.Set(this);
        }


        private void Deny_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void Accept_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();

        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            InitWindow();
        }

        private void InitWindow()
        {
            // A resource that is not found yields empty text rather than an exception.
            var eulaText = LoadTextFileFromResources(Properties.Resources.EULA_File);

            TextBlockHelper.SetFormattedText(this.EULA_TextBlock, eulaText);

            if (ShowEULAOnly)
            {
                AcceptEULACheckbox.Visibility = Visibility.Collapsed;
                Accept.Visibility = Visibility.Collapsed;
                Deny.Visibility= Visibility.Collapsed;
                // Read-only mode collapses every accept/deny control and leaves only OK.
                EULA_Info.Visibility = Visibility.Collapsed;
                OK.Visibility = Visibility.Visible;
            }
            else
            {
                OK.Visibility = Visibility.Collapsed;
            }
        }

        private string LoadTextFileFromResources(string filename)
        {
            // The resource name is the fixed prefix plus filename, e.g. "x.txt" gives
            // "MelsaRa.DiskStat.WinApp.Resources.EULA.x.txt"; an unknown name returns a null
            // stream.
            using (Stream stream = this.GetType().Assembly.
                       GetManifestResourceStream("MelsaRa.DiskStat.WinApp.Resources.EULA." + filename))
            {
                if (stream != null)
                {
                    using (StreamReader reader = new StreamReader(stream))
                    {
                        return reader.ReadToEnd();
                    }
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        private void AcceptEULA_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is bool?, so an indeterminate (null) state counts as unchecked.
            Accept.IsEnabled = AcceptEULACheckbox.IsChecked == true;
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // DialogResult stays unset here, so ShowDialog returns null.
            Close();
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            // These run once the window's native handle exists, which is after the base call.
            MaximizeWindow.Initialize(this);
            SnapLayout.Initialize(this);
        }
    }
}
