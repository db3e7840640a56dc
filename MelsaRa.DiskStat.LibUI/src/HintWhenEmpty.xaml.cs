/*
 * A WPF user control that shows a title, a text, an icon template and an optional wait indicator
 * inside a clickable grid. Adding a Click handler attaches it to the inner grid's left-button-down
 * event and gives that grid a hand cursor; removing a handler detaches it and resets the cursor.
 * When the control loads, it shows or hides the wait indicator from the WaitProgress value it has
 * at that moment.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MelsaRa.DiskStat.LibUI.UIElements.Controls;

/// <summary>
/// Interaction logic for HintWhenEmpty.xaml
/// </summary>
public partial class HintWhenEmpty : UserControl
{
    private bool ClickEventSubscribed = false;

    public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(nameof(Title), typeof(string), typeof(HintWhenEmpty));

    public string Title
    {
        get { return (string)GetValue(TitleProperty); }
        set { SetValue(TitleProperty, value); }
    }

    public static readonly DependencyProperty TextProperty = DependencyProperty.Register(nameof(Text), typeof(string), typeof(HintWhenEmpty));

    public string Text
    {
        get { return (string)GetValue(TextProperty); }
        set { SetValue(TextProperty, value); }
    }

    public static readonly DependencyProperty IconPathProperty = DependencyProperty.Register(nameof(IconPath), typeof(DataTemplate), typeof(HintWhenEmpty));

    public DataTemplate IconPath
    {
        get { return (DataTemplate)GetValue(IconPathProperty); }
        set { SetValue(IconPathProperty, value); }
    }

    public static readonly DependencyProperty WaitProgressProperty = DependencyProperty.Register(nameof(WaitProgress), typeof(bool), typeof(HintWhenEmpty));

    public bool WaitProgress
    {
        get { return (bool)GetValue(WaitProgressProperty); }
        set { SetValue(WaitProgressProperty, value); }
    }

    /// <summary>
    /// Click reuses the mouse-left-button-down routed event with this control as an extra owner, so
    /// a handler runs on the press, not on release.
    /// </summary>
    public static readonly RoutedEvent ClickEvent = MouseLeftButtonDownEvent.AddOwner(typeof(HintWhenEmpty));

    public event RoutedEventHandler Click
    {
        add
        {
            // Handlers go on the inner grid rather than the control, so only presses within
            // GridToClick, or bubbling up to it, raise Click.
            GridToClick.AddHandler(ClickEvent, value);
            ClickEventSubscribed = true;
            GridToClick.Cursor = Cursors.Hand;
        }
        remove
        {
            GridToClick.RemoveHandler(ClickEvent, value);
            ClickEventSubscribed = false;
            GridToClick.Cursor = null;
        }
    }

    public HintWhenEmpty()
    {
        InitializeComponent();

        if (ClickEventSubscribed)
        {
            // add a hand cursor if a click handler is subscribed
            GridToClick.Cursor = Cursors.Hand;
        }
    }


    private void UserControl_Loaded(object sender, RoutedEventArgs e)
    {
        // Hidden keeps the indicator's layout space, so the surrounding layout does not shift when
        // WaitProgress is false.
        if (WaitProgress)
            WaitProgressCtrl.Visibility = Visibility.Visible;
        else
            WaitProgressCtrl.Visibility = Visibility.Hidden;
    }
}
