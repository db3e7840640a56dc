using System;
using System.Text.RegularExpressions;
using System.Windows;
using MelsaRa.Shared.Lib.UI.Support;

namespace MelsaRa.Shared.Lib.UI.Dialogs;

public static class MessageBoxEx
{
    /// <summary>
    /// MessageBox.Show owned by the active (else the main) window of the application, so the box
    /// stays in front of it; unowned when no window is shown. The texts' &lt;br&gt; and &lt;/br&gt; marks
    /// (with the white space before them) become line breaks.
    /// </summary>
    public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
    {
        messageBoxText = Regex.Replace(messageBoxText, @"\s*</?br\s*/?>", Environment.NewLine, RegexOptions.IgnoreCase);
        Window owner = CenteredWindow.ActiveWindow();
        return owner != null
            ? MessageBox.Show(owner, messageBoxText, caption, button, icon)
            : MessageBox.Show(messageBoxText, caption, button, icon);
    }
}
