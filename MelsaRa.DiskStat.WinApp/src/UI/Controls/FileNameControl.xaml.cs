using System.Windows;
using System.Windows.Controls;
using MelsaRa.Shared.Lib.UI.Support;

namespace MelsaRa.DiskStat.WinApp.UI.Controls
{
    /// <summary>
    /// Interaction logic for FileNameControl.xaml
    /// </summary>
    public partial class FileNameControl : UserControl
    {
        #region Clr properties

        // FileName property
        public string FileName
        {
            // WPF bindings and styles set FileNameProperty directly and skip this wrapper, so any
            // logic added here won't run for bound values.
            get { return (string)GetValue(FileNameProperty); }
            set { SetValue(FileNameProperty, value); }
        }

        static void OnFileNameChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            (target as FileNameControl)?.UpdateFileName();
        }
        #endregion

        #region Dependency Properties
        /// <summary>
        /// With no default, the value is null and the text shows empty.
        /// </summary>
        public static readonly DependencyProperty FileNameProperty =
            DependencyProperty.Register("FileName", typeof(string), typeof(FileNameControl), new PropertyMetadata(OnFileNameChanged));
        #endregion

        #region Public interface

        public FileNameControl()
        {
            // Loads the XAML that creates the TextBlock.
            InitializeComponent();
        }
        #endregion

        #region Non-Public and event-handler methods

        /*
        *	Method name:	UpdateFileName
        *
        *	Description:	update user control display elements
        *					
        *		Params:		(none)
        *
        *		Returns:	(void) No return
        *
        */
        void UpdateFileName()
        {
            // Matches of the current filter's pattern are highlighted.
            TextBlockHelper.SetFormattedText(TextBlock, FileObject.CurrentFilter?.HighlightTextWithPattern(FileName) ?? FileName);
        }
        #endregion
    }
}
