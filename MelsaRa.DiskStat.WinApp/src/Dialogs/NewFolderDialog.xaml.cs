using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using MelsaRa.DiskStat.WinApp.Annotations;
using MelsaRa.DiskStat.WinApp.Properties;
using MelsaRa.DiskStat.WinApp.Support;
using MelsaRa.Shared.Lib.UI.Support;

namespace MelsaRa.DiskStat.WinApp.Dialogs
{
    /// <summary>
    ///     Interaktionslogik für NewFolderDialog.xaml
    /// </summary>
    public partial class NewFolderDialog
    {
        #region Properties

        /// <summary>
        ///     Get the complete new folder path
        /// </summary>
        public string NewFolderPath => Path.Combine(this.PathForNewFolder, this.NewFolder);

        /// <summary>
        ///     Get the posibility to change into the newly created folder
        /// </summary>
        public bool ChangeIntoCreatedFolder => this.NewFolderDialog_ChangeIntoCreatedFolder.IsChecked == true;

        /// <summary>
        ///     Get the new folder name
        /// </summary>
        private string NewFolder => this.NewFolderDialog_TextBox.Text?.TrimEnd(' ') ?? string.Empty;

        /// <summary>
        ///     Get the path in which the new folder will be located
        /// </summary>
        private string PathForNewFolder { get; }

        #endregion

        #region Constructor

        /// <summary>
        ///     Constructor, where the new folder will be placed
        /// </summary>
        [SuppressMessage("Stylecop", "SA1011:ClosingSquareBracketsMustBeSpacedCorrectly", Justification = "Caused by the Null-Propagator.")]
        public NewFolderDialog(string pathForNewFolder, bool changeIntoCreatedFolder)
        {
            InitializeComponent();

            this.PathForNewFolder = pathForNewFolder;
            this.NewFolderDialog_ChangeIntoCreatedFolder.IsChecked = changeIntoCreatedFolder;
            // The resource string needs a {0} placeholder for the forbidden characters.
            this.NewFolderDialog_Info.Text = string.Format(Properties.Resources.NewFolderDialog_Info, ValidPaths.ForbiddenCharacters);

            CenteredWindow.Set(this);

            // The box starts empty, so OK starts disabled.
            UpdateNewFolderPath();
        }

        #endregion

        #region Private Functions

        /// <summary>
        ///     OK or cancle buttons
        /// </summary>
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // The dialog does not create the folder; the caller reads NewFolderPath and
            // ChangeIntoCreatedFolder.
            this.DialogResult = true;
            Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            Close();
        }

        /// <summary>
        ///     Each time the path update
        /// </summary>
        private void NewFolderPath_TextChanged(object sender, TextChangedEventArgs e)
        {
            UpdateNewFolderPath();
        }

        /// <summary>
        ///     Try to find out, if the new folder path is OK
        /// </summary>
        private void UpdateNewFolderPath()
        {
            // Only trailing spaces are trimmed, so "New " is tested as "New". Both checks apply
            // because a file with that name also blocks the folder. This is checked only while
            // typing, so the path may still be taken before the caller creates it.
            this.OKButton.IsEnabled = (this.NewFolder.Length > 0) && ValidPaths.IsValidDirectoryName(this.NewFolder) && !Directory.Exists(this.NewFolderPath) && !File.Exists(this.NewFolderPath);
        }

        #endregion
    }
}
