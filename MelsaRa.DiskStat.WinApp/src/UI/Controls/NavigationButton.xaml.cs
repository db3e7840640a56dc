using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace MelsaRa.DiskStat.WinApp.UI.Controls
{
    // inserted not in the folders structure

    /// <summary>
    /// Interaction logic for NavigationButton.xaml
    /// </summary>
    public partial class NavigationButton : UserControl
    {
        // Define a Text dependency property
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(NavigationButton));

        // This provides access to the Text property from the compiled code.
        public string Text
        {
            set { SetValue(TextProperty, value); }
            get { return (string)GetValue(TextProperty); }
        }

        // Define an Icon dependency property
        public static readonly DependencyProperty IconPathProperty =
            DependencyProperty.Register("IconPath", typeof(DataTemplate), typeof(NavigationButton));

        // This provides access to the Icon property from the compiled code.
        public DataTemplate IconPath
        {
            set { SetValue(IconPathProperty, value); }
            get { return (DataTemplate)GetValue(IconPathProperty); }
        }

        // Define an HasSeperator dependency property
        public static readonly DependencyProperty HasSeperatorProperty =
            DependencyProperty.Register("HasSeperator", typeof(bool), typeof(NavigationButton));

        // This provides access to the HasSeperator property from the compiled code.
        public bool HasSeperator
        {
            set { SetValue(HasSeperatorProperty, value); }
            get { return (bool)GetValue(HasSeperatorProperty); }
        }

        // Provide access to the click event
        public static readonly RoutedEvent ClickEvent =
            ButtonBase.ClickEvent.AddOwner(typeof(NavigationButton));

        // Provide CLR accessors for the event routing the click event to the internal button
        public event RoutedEventHandler Click
        {
            // Handlers are attached to the inner Button, so the sender they receive is that
            // Button, not this control.
            add { Button.AddHandler(ClickEvent, value); }
            remove { Button.RemoveHandler(ClickEvent, value); }
        }

        public NavigationButton()
        {
            InitializeComponent();

            // The registration gives no default, so the default would be false. Attributes set in
            // XAML apply after the constructor and can still turn it off.
            HasSeperator = true;
        }
    }
}
