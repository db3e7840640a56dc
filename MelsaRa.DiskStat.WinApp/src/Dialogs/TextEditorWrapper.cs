using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace MelsaRa.DiskStat.WinApp.Dialogs
{
    /// <summary>
    /// Reaches WPF's internal TextEditor (the selection and copy logic of TextBox) by reflection,
    /// so a TextBlock can be selected with the mouse and copied with Ctrl+C.
    /// </summary>
    public class TextEditorWrapper
    {
        private static readonly Type TextEditorType = typeof(FrameworkElement).Assembly.GetType("System.Windows.Documents.TextEditor");
        private static readonly PropertyInfo IsReadOnlyProp = TextEditorType.GetProperty("IsReadOnly", BindingFlags.Instance | BindingFlags.NonPublic);
        private static readonly PropertyInfo TextViewProp = TextEditorType.GetProperty("TextView", BindingFlags.Instance | BindingFlags.NonPublic);
        private static readonly MethodInfo RegisterMethod = TextEditorType.GetMethod("RegisterCommandHandlers", BindingFlags.Static | BindingFlags.NonPublic,
            null, new[] { typeof(Type), typeof(bool), typeof(bool), typeof(bool) }, null);

        private static readonly Type TextContainerType = typeof(FrameworkElement).Assembly.GetType("System.Windows.Documents.ITextContainer");
        private static readonly PropertyInfo TextContainerTextViewProp = TextContainerType.GetProperty("TextView");
        private static readonly PropertyInfo TextContainerProp = typeof(TextBlock).GetProperty("TextContainer", BindingFlags.Instance | BindingFlags.NonPublic);

        /// <summary>
        /// Adds the editor's commands and mouse handling to every instance of the control type.
        /// </summary>
        public static void RegisterCommandHandlers(Type controlType, bool acceptsRichContent, bool readOnly, bool registerEventListeners)
        {
            RegisterMethod.Invoke(null, new object[] { controlType, acceptsRichContent, readOnly, registerEventListeners });
        }

        /// <summary>
        /// A read-only editor over the text block's own text container and view.
        /// </summary>
        public static TextEditorWrapper CreateFor(TextBlock textBlock)
        {
            var textContainer = TextContainerProp.GetValue(textBlock);

            var editor = new TextEditorWrapper(textContainer, textBlock, false);
            IsReadOnlyProp.SetValue(editor._editor, true);
            TextViewProp.SetValue(editor._editor, TextContainerTextViewProp.GetValue(textContainer));

            return editor;
        }

        private readonly object _editor;

        private TextEditorWrapper(object textContainer, FrameworkElement uiScope, bool isUndoEnabled)
        {
            _editor = Activator.CreateInstance(TextEditorType, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.CreateInstance,
                null, new[] { textContainer, uiScope, isUndoEnabled }, null);
        }
    }
}
