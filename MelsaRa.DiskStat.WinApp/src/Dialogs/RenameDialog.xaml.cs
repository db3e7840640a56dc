using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using MelsaRa.DiskStat.WinApp.Annotations;
using MelsaRa.DiskStat.WinApp.Properties;
using MelsaRa.DiskStat.WinApp.Support;
using MelsaRa.Shared.Lib.UI.Dialogs;
using MelsaRa.Shared.Lib.UI.Support;

namespace MelsaRa.DiskStat.WinApp.Dialogs
{
    /// <summary>
    ///     Interaktionslogik für RenameDialog.xaml
    /// </summary>
    public partial class RenameDialog
    {
        #region Properties

        /// <summary>
        ///     Get the new path
        /// </summary>
        public string NewNamePath => Path.Combine(this.FileObjectToRename?.ParentPath ?? "", this.NewName);

        /// <summary>
        ///     Get the old name path
        /// </summary>
        private string OldNamePath => this.FileObjectToRename?.FullPath ?? "";

        /// <summary>
        ///     Get the new name
        /// </summary>
        private string NewName => this.RenameDialog_TextBox.Text?.TrimEnd(' ') ?? string.Empty;

        /// <summary>
        ///     The file object we want to rename
        /// </summary>
        private FileObject FileObjectToRename { get; }

        /// <summary>
        ///     Check if the file object we want to kill is a file or a folder
        /// </summary>
        private bool IsFolder => this.FileObjectToRename?.IsFolder ?? false;
        
        /// <summary>
        ///     Check if its a file
        /// </summary>
        private bool IsFile => this.FileObjectToRename?.IsFile ?? false;

        #endregion

        #region Constructor

        /// <summary>
        ///     Constructor, where the new folder will be placed
        /// </summary>
        [SuppressMessage("Stylecop", "SA1011:ClosingSquareBracketsMustBeSpacedCorrectly", Justification = "Caused by the Null-Propagator.")]
        public RenameDialog(FileObject fileObjectToRename)
        {
            InitializeComponent();

            // When this is null, IsFolder and IsFile are false, so UpdateNewRenamePath never
            // enables OK.
            this.FileObjectToRename = fileObjectToRename;
            this.Title = this.IsFolder ? Properties.Resources.RenameDialog_Folder_Title : Properties.Resources.RenameDialog_File_Title;

            this.RenameDialog_TextBox.Text = this.FileObjectToRename?.Name;
            // Prefill the current name with the caret at its end.
            this.RenameDialog_TextBox.CaretIndex = this.FileObjectToRename?.Name?.Length ?? 0;
            this.RenameDialog_Info.Text = this.IsFolder ? string.Format(Properties.Resources.RenameDialog_Folder_Info, ValidPaths.ForbiddenCharacters) : string.Format(Properties.Resources.RenameDialog_File_Info, ValidPaths.ForbiddenCharacters);

            CenteredWindow.Set(this);

            // The unchanged name matches the old path, so OK starts enabled.
            UpdateNewRenamePath();
        }

        #endregion

        #region Private Functions

        /// <summary>
        ///     OK or cancle buttons
        /// </summary>
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // Check if the extension was changed
            if (((this.FileObjectToRename?.Extension != Path.GetExtension(this.NewName)) && this.IsFile) && (MessageBoxEx.Show(Properties.Resources.RenameDialog_ExtensionChanged_Text, Properties.Resources.RenameDialog_ExtensionChanged_Title, MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.No))
            {
                // A No answer keeps the dialog open for editing, and DialogResult stays unset.
                // Only files are asked about, and the extension comparison is case-sensitive.
                return;
            }

            // The dialog does not rename anything; the caller uses NewNamePath.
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
        private void RenameDialog_TextChanged(object sender, TextChangedEventArgs e)
        {
            UpdateNewRenamePath();
        }

        /// <summary>
        ///     Try to find out, if the new folder path is OK
        /// </summary>
        private void UpdateNewRenamePath()
        {
            // Check if valid name
            var isValidName = (this.NewName.Length > 0) && ValidPaths.IsValidDirectoryName(this.NewName);

            // Check if the name is the same, ignoring the case
            var sameName = string.Compare(this.OldNamePath, this.NewNamePath, true) == 0;

            // Check if a file / folder exists
            var newNameIsEmpty = ((this.IsFolder && !Directory.Exists(this.NewNamePath)) || (this.IsFile && !File.Exists(this.NewNamePath)));

            // A case-insensitive match lets the case alone change, as in "report.txt" to
            // "Report.txt", where the target already exists as the item itself. Otherwise, no item
            // of the same kind may exist at the new path.
            this.OKButton.IsEnabled = isValidName && (sameName || newNameIsEmpty);
        }

        #endregion
    }
}
