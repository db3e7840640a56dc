using Microsoft.Win32;

namespace MelsaRa.DiskStat.LibUI.UIElements;

/// <summary>
/// Standard Windows dialogs, owned by the active window; each returns the chosen path, or null
/// when cancelled.
/// </summary>
public static class FileDialogs
{
    public static string BrowseForFileToOpen(string initialDirectory, string title, string filter, string defaultExt)
    {
        var dialog = new OpenFileDialog
        {
            InitialDirectory = initialDirectory,
            Title = title,
            Filter = filter,
            DefaultExt = defaultExt
        };
        return dialog.ShowDialog() == true ? dialog.FileName : null;
    }

    /// <summary>
    /// Proposes fileName, adds defaultExt when the user types none and asks before overwriting.
    /// </summary>
    public static string BrowseForFileToSave(string fileName, string initialDirectory, string title, string filter, string defaultExt)
    {
        var dialog = new SaveFileDialog
        {
            FileName = fileName,
            InitialDirectory = initialDirectory,
            Title = title,
            Filter = filter,
            DefaultExt = defaultExt
        };
        return dialog.ShowDialog() == true ? dialog.FileName : null;
    }

    /// <summary>
    /// Opens at selectedPath; a trailing wildcard, as in the excluded folder "C:\Temp\*", is
    /// ignored.
    /// </summary>
    public static string BrowseForFolder(string selectedPath)
    {
        using (var dialog = new System.Windows.Forms.FolderBrowserDialog { SelectedPath = selectedPath.TrimEnd('*') })
        {
            return dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK ? dialog.SelectedPath : null;
        }
    }
}
