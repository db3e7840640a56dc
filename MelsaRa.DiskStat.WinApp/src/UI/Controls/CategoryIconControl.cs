/*
 * Hosts a category icon view whose only state is a bindable Category dependency property holding a
 * whole FileCategory.
 */
using MelsaRa.DiskStat.LibEngine;
using MelsaRa.DiskStat.LibEngine.Configuration;
using MelsaRa.DiskStat.LibEngine.DataStructures;
using MelsaRa.DiskStat.WinApp.Main;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace MelsaRa.DiskStat.WinApp.UI.Controls
{
  ///<summary>
  /// Interaction logic for CategoryIconControl.xaml
  ///</summary>
  public partial class CategoryIconControl : UserControl
  {
    /// <summary>
    /// Registered with no metadata, so it holds the type's default until bound and runs no change
    /// callback.
    /// </summary>
    public readonly static DependencyProperty CategoryProperty =
              DependencyProperty.Register(name: "Category",
                                          propertyType: typeof(FileCategory),
                                          ownerType: typeof(CategoryIconControl));

    public FileCategory Category
    {
      get => (FileCategory)GetValue(CategoryProperty);
      set => SetValue(CategoryProperty, value);
    }

    public CategoryIconControl() => InitializeComponent();
  }
}
