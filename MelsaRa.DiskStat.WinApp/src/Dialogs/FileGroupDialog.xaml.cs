/*
 * Edits a file category in a dialog, working on a clone of the given category, or on a new Custom
 * category when none is given. A view model built on that copy becomes the DataContext once the
 * window loads. The extensions, files and paths text boxes are filled from the view model on load.
 * Their text is written back only when OK is clicked, and then the callback gets the original
 * (null when adding) and the edited copy. Typing, paste and text-change events all lead to
 * UpdateButtons, which decides whether OK is enabled.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Microsoft.Win32;
using MelsaRa.DiskStat.LibEngine.DataStructures;
using MelsaRa.DiskStat.WinApp.Annotations;
using MelsaRa.DiskStat.WinApp.ViewModels;
using MelsaRa.License.RegWizardLib.UIElements;

namespace MelsaRa.DiskStat.WinApp.Dialogs
{
    /// <summary>
    ///     Interaktionslogik für FileGroupDialog.xaml
    /// </summary>
    public partial class FileGroupDialog
    {
        #region Fields

        /// <summary>
        ///     Get the FileGroup, we edit at the moment
        /// </summary>
        [CanBeNull]
        private FileCategory OriginalFileGroup;

        /// <summary>
        ///     Get our new FileGround
        /// </summary>
        [NotNull]
        private FileCategory NewFileGroup;

        #endregion

        #region Properties

        /// <summary>
        /// Called only from OK_Click, with the original category first (null when adding) and the
        /// edited copy second; cancelling never calls it.
        /// </summary>
        public Action<FileCategory, FileCategory> UpdateFuncCallback { get; set; }

        /// <summary>
        ///     Gets / Sets the VM for our DataContext
        /// </summary>
        [CanBeNull]
        private FileCategoryVM FileGroupVM { get; set; }

        #endregion

        #region Constructor

        /// <summary>
        ///     Constructor
        /// </summary>
        public FileGroupDialog([CanBeNull] FileCategory fileGroup = null)
        {
            Init(fileGroup);
        }

        #endregion

        #region Private Functions

        /// <summary>
        ///     Init this dialog
        /// </summary>
        private void Init([CanBeNull] FileCategory fileGroup)
        {
            InitializeComponent();

            CenteredWindow.Set(this);

            if (fileGroup != null)
            {
                this.OriginalFileGroup = fileGroup;
                // The view model is built on this clone, so edits made in the dialog go to the
                // copy and the original object is left as it was.
                this.NewFileGroup = fileGroup.Clone() as FileCategory;

                this.Title = Properties.Resources.FileGroupDialog_Title_Edit;
            }
            else
            {
                this.OriginalFileGroup = null;
                this.NewFileGroup = new FileCategory(FileCategory.CategoryType.Custom);

                this.Title = Properties.Resources.FileGroupDialog_Title_Add;
            }

            this.FileGroupVM = new FileCategoryVM(this.NewFileGroup);

            // In a TextBox, paste runs as a command and does not raise PreviewTextInput, so this
            // handler hooks the Paste command to refresh the OK state.
            CommandManager.AddPreviewExecutedHandler(this.Extensions, FileExtensions_OnPreviewExecuted);

            // Runs after InitializeComponent, so the OK button and the text boxes already exist
            // when the state is first computed.
            UpdateButtons();
        }

        #endregion

        #region Window events

        /// <summary>
        ///     Update DataContext
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.DataContext = this.FileGroupVM;

            // The text boxes are filled here by hand instead of through binding, so their contents
            // reach the view model only through the copy in OK_Click.
            this.Extensions.Text = this.FileGroupVM?.Extensions;
            this.Files.Text = this.FileGroupVM?.FilesWithNL;
            this.Paths.Text = this.FileGroupVM?.PathsWithNL;
            
            // Only Custom categories can be renamed; for any other type the name is locked, a
            // read-only marker is shown and focus moves to the extensions box.
            if (this.FileGroupVM?.FileType == FileCategory.CategoryType.Custom)
            {
                this.FileGroupDialog_Name_ReadOnly.Visibility = Visibility.Collapsed;
                FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this.FileGroupDialog_Name), this.FileGroupDialog_Name);
            }
            else
            {
                this.FileGroupDialog_Name_ReadOnly.Visibility = Visibility.Visible;
                this.FileGroupDialog_Name.IsReadOnly = true;

                FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this.Extensions), this.Extensions);
            }
        }

        /// <summary>
        ///     Ok button was clicked
        /// </summary>
        private void OK_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;

            if (this.FileGroupVM != null)
            {
                // The text is copied into the view model only here, so text typed before a cancel
                // is dropped.
                this.FileGroupVM.Extensions = this.Extensions.Text;

                this.FileGroupVM.Paths = this.Paths.Text;

                this.FileGroupVM.Files = this.Files.Text;
            }

            this.UpdateFuncCallback?.Invoke(this.OriginalFileGroup, this.NewFileGroup);

            Close();
        }

        /// <summary>
        ///     Cancel button was clicked
        /// </summary>
        private void Close_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;

            Close();
        }

        #region File extensions

        /// <summary>
        ///     Check if the Text entered is buggy
        /// </summary>
        private void FileExtensions_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Characters that fail the check are swallowed by marking the event handled. The new
            // character is not yet in Text at this point, so TextChanged runs UpdateButtons again
            // once the text has changed.
            e.Handled = !FileCategoryVM.IsTextAllowedInFileExtensions(e.Text);

            UpdateButtons();
        }

        /// <summary>
        ///     Check if Paste was used
        /// </summary>
        private void FileExtensions_OnPreviewExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Other commands are ignored; the pasted text shows up later through TextChanged.
            if (e.Command == ApplicationCommands.Paste)
            {
                UpdateButtons();
            }
        }

        /// <summary>
        ///     Textchanged
        /// </summary>
        private void FileExtensions_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            UpdateButtons();
        }

        #endregion

        #endregion
        
        #region Private Functions

        /// <summary>
        ///     Update the OK button
        /// </summary>
        private void UpdateButtons()
        {
            // Only if OK is already inited
            if (OK != null)
            {
                // Example: valid extensions with an empty name gives false, and so does a
                // non-empty name with extensions text that fails the check.
                this.OK.IsEnabled = FileCategoryVM.IsTextAllowedInFileExtensions(Extensions.Text) && this.FileGroupDialog_Name.Text.Length > 0;
            }
        }

        /// <summary>
        ///     Name changed
        /// </summary>
        private void FileGroupDialog_Name_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            UpdateButtons();
        }

        #endregion
    }
}
