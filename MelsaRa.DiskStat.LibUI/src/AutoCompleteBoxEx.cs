using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace MelsaRa.DiskStat.LibUI.UIElements.Controls;

/// <summary>
/// Text box with suggestions: each change of the text typed while it has the keyboard focus
/// raises Populating; the handler sets ItemsSource and calls PopulateComplete, which lists the
/// items in a drop-down below the box. Up and Down move through the list, Enter or a click takes
/// the item as text (Enter then goes on to the KeyDown handlers), Escape closes the list. The
/// list never takes the focus, so the box keeps it.
/// </summary>
public class AutoCompleteBoxEx : TextBox
{
    private readonly ListBox List = new ListBox { Focusable = false, MaxHeight = 300 };
    private readonly Popup Popup;
    private bool TakingItem;

    public event EventHandler<PopulatingEventArgs> Populating;

    public IEnumerable ItemsSource { get; set; }

    public AutoCompleteBoxEx()
    {
        var itemStyle = new Style(typeof(ListBoxItem));
        itemStyle.Setters.Add(new Setter(FocusableProperty, false));
        List.ItemContainerStyle = itemStyle;
        List.PreviewMouseLeftButtonUp += (sender, e) =>
        {
            if (ItemsControl.ContainerFromElement(List, e.OriginalSource as DependencyObject) is ListBoxItem item)
            {
                TakeItem(item.Content);
            }
        };

        Popup = new Popup { Child = List, PlacementTarget = this, Placement = PlacementMode.Bottom };
    }

    /// <summary>
    /// Shows the items that the Populating handler put in ItemsSource; none keeps the list closed.
    /// </summary>
    public void PopulateComplete()
    {
        List.ItemsSource = ItemsSource;
        List.SelectedIndex = -1;
        Popup.MinWidth = ActualWidth;
        Popup.IsOpen = List.HasItems;
    }

    /// <summary>
    /// Gives the box the keyboard focus with the caret after the text.
    /// </summary>
    public void SetFocus()
    {
        Focus();
        CaretIndex = Text.Length;
    }

    protected override void OnTextChanged(TextChangedEventArgs e)
    {
        base.OnTextChanged(e);
        if (TakingItem || !IsKeyboardFocused)
        {
            return;
        }

        Popup.IsOpen = false;
        Populating?.Invoke(this, new PopulatingEventArgs());
    }

    protected override void OnPreviewKeyDown(KeyEventArgs e)
    {
        if (Popup.IsOpen)
        {
            int count = List.Items.Count;
            switch (e.Key)
            {
                case Key.Down:
                    List.SelectedIndex = (List.SelectedIndex + 1) % count;
                    List.ScrollIntoView(List.SelectedItem);
                    e.Handled = true;
                    break;
                case Key.Up:
                    List.SelectedIndex = List.SelectedIndex <= 0 ? count - 1 : List.SelectedIndex - 1;
                    List.ScrollIntoView(List.SelectedItem);
                    e.Handled = true;
                    break;
                case Key.Escape:
                    Popup.IsOpen = false;
                    e.Handled = true;
                    break;
                case Key.Enter when List.SelectedItem != null:
                    TakeItem(List.SelectedItem);
                    break;
            }
        }

        base.OnPreviewKeyDown(e);
    }

    protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
    {
        base.OnLostKeyboardFocus(e);
        Popup.IsOpen = false;
    }

    private void TakeItem(object item)
    {
        TakingItem = true;
        Text = item?.ToString() ?? string.Empty;
        CaretIndex = Text.Length;
        TakingItem = false;
        Popup.IsOpen = false;
    }
}
