using System.Windows;
using System.Windows.Controls;

namespace MelsaRa.Shared.Lib.UI.Controls;

/// <summary>
/// Check box that raises CheckBoxChanged each time it becomes checked or unchecked, by the user
/// or from code.
/// </summary>
public class CheckBoxControl : CheckBox
{
    public static readonly RoutedEvent CheckBoxChangedEvent =
        EventManager.RegisterRoutedEvent(nameof(CheckBoxChanged), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(CheckBoxControl));

    public event RoutedEventHandler CheckBoxChanged
    {
        add => AddHandler(CheckBoxChangedEvent, value);
        remove => RemoveHandler(CheckBoxChangedEvent, value);
    }

    protected override void OnChecked(RoutedEventArgs e)
    {
        base.OnChecked(e);
        RaiseEvent(new RoutedEventArgs(CheckBoxChangedEvent, this));
    }

    protected override void OnUnchecked(RoutedEventArgs e)
    {
        base.OnUnchecked(e);
        RaiseEvent(new RoutedEventArgs(CheckBoxChangedEvent, this));
    }
}
