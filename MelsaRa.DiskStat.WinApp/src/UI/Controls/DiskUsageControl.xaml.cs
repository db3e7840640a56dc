/*
 * Declares a usage display control with three bindable dependency properties, a long value and two
 * flags. It also defines a converter that turns a long into the percent text shown to the user.
 * Values at or below zero get a resource string instead of a number. Converting back is not
 * supported, so any binding through the converter must be one-way.
 */
using MelsaRa.DiskStat.LibEngine;
using MelsaRa.DiskStat.WinApp.Properties;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media.Animation;

namespace MelsaRa.DiskStat.WinApp.UI.Controls
{
  /// <summary>
  /// Interaction logic for DiskUsageControl.xaml
  /// </summary>
  public partial class DiskUsageControl : UserControl
  {
    public DiskUsageControl() => InitializeComponent();

    /// <summary>
    /// Typed as long, the same type PercentConverter unboxes.
    /// </summary>
    public readonly static DependencyProperty ValueProperty =
              DependencyProperty.Register(name: "Value",
                                          propertyType: typeof(long),
                                          ownerType: typeof(DiskUsageControl));

    public long Value
    {
      get => (long)GetValue(ValueProperty);
      set => SetValue(ValueProperty, value);
    }

    public readonly static DependencyProperty IsIndeterminateProperty =
              DependencyProperty.Register(name: "IsIndeterminate",
                                          propertyType: typeof(bool),
                                          ownerType: typeof(DiskUsageControl));

    public bool IsIndeterminate
    {
      get => (bool)GetValue(IsIndeterminateProperty);
      set => SetValue(IsIndeterminateProperty, value);
    }

    public readonly static DependencyProperty IsVolumeProperty =
              DependencyProperty.Register(name: "IsVolume",
                                          propertyType: typeof(bool),
                                          ownerType: typeof(DiskUsageControl));

    public bool IsVolume
    {
      get => (bool)GetValue(IsVolumeProperty);
      set => SetValue(IsVolumeProperty, value);
    }
  }

  public class PercentConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      // The input must be a boxed long; a boxed int or null fails this cast instead of converting.
      // For example, 42 becomes "42%", while 0 or -5 get the resource text.
      var percent = (long)value;
      // Zero or negative values show the "less than 1" text rather than "0", since a nonempty item
      // can round down to zero. DiskUsageControl_PercentUsed holds no placeholder (it heads the
      // column), so the percent is written here.
      return percent <= 0 ? Resources.DiskUsageControl_PercentUsed_Less1 : $"{percent}%";
    }

    /// <summary>
    /// Throws on every call, so only source-to-target bindings can use this converter.
    /// </summary>
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
  }
}
