/*
 * Derives a TextBlock for keyboard focus and text-editor commands: the static constructor changes
 * type-wide metadata and registers command handlers once, and each instance attaches its own
 * TextEditorWrapper.
 */
using System.Windows;
using System.Windows.Controls;

namespace MelsaRa.DiskStat.WinApp.Dialogs
{
    public class SelectableTextBlock : TextBlock
    {
        static SelectableTextBlock()
        {
            UIElement.FocusableProperty.OverrideMetadata(typeof(SelectableTextBlock),
              new FrameworkPropertyMetadata(true));

            TextEditorWrapper.RegisterCommandHandlers(typeof(SelectableTextBlock), true, true, true);

            // A null focus visual style means no focus rectangle is drawn when the now-focusable
            // block gets focus.
            FrameworkElement.FocusVisualStyleProperty.OverrideMetadata(typeof(SelectableTextBlock),
              new FrameworkPropertyMetadata(null));
        }

        public SelectableTextBlock()
        {
            _editor = TextEditorWrapper.CreateFor(this);
        }

        /// <summary>
        /// Kept in a field so the editor created in the constructor stays referenced as long as the
        /// control exists.
        /// </summary>
        private readonly TextEditorWrapper _editor;
    }
}
