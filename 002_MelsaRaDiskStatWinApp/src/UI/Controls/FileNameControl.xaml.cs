using System.Windows;
using System.Windows.Controls;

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
        /// The registered name must stay "FileName" because the TextBlock binding path and the
        /// wrapper both resolve it. With no default, the value is null and the text shows empty.
        /// </summary>
        public static readonly DependencyProperty FileNameProperty =
            DependencyProperty.Register("FileName", typeof(string), typeof(FileNameControl));
        #endregion

        #region Public interface

        public FileNameControl()
        {
            // Loads the XAML that creates the TextBlock and its binding.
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
        }
        #endregion
    }
}
