/*
 * Backs a user control that exposes a category value and two flags as WPF dependency properties so
 * XAML can bind them. It also derives two read-only visibility flags from them. The coloured
 * ellipse shows when either the control's own flag or the user-wide setting for showing categories
 * with file types is on. The category text depends on ShowCategory alone.
 */
using MelsaRa.DiskStat.LibEngine.Configuration;
using MelsaRa.DiskStat.LibEngine.DataStructures;
using System.Windows;
using System.Windows.Controls;

namespace MelsaRa.DiskStat.WinApp.UI.Controls
{
  ///<summary>
  /// Interaction logic for CategoryControl.xaml
  ///</summary>
  public partial class CategoryControl : UserControl
  {
    /// <summary>
    /// Registered with no metadata, so it starts at the type's default value and no change callback
    /// runs when it is set.
    /// </summary>
    public readonly static DependencyProperty CategoryProperty =
              DependencyProperty.Register(name: "Category",
                                          propertyType: typeof(FileCategory.CategoryType),
                                          ownerType: typeof(CategoryControl));

    public FileCategory.CategoryType Category
    {
      get => (FileCategory.CategoryType)GetValue(CategoryProperty);
      set => SetValue(CategoryProperty, value);
    }

    /// <summary>
    /// Defaults to false, so the category text stays hidden until a binding or setter turns it on.
    /// </summary>
    public readonly static DependencyProperty ShowCategoryProperty =
              DependencyProperty.Register(name: "ShowCategory",
                                          propertyType: typeof(bool),
                                          ownerType: typeof(CategoryControl));

    public bool ShowCategory
    {
      get => (bool)GetValue(ShowCategoryProperty);
      set => SetValue(ShowCategoryProperty, value);
    }

    public readonly static DependencyProperty ShowCategoryColorAlwaysProperty =
              DependencyProperty.Register(name: "ShowCategoryColorAlways",
                                          propertyType: typeof(bool),
                                          ownerType: typeof(CategoryControl));

    /// <summary>
    /// When true, this overrides the user setting: the ellipse shows even while
    /// ShowCategoriesWithFileTypes is off.
    /// </summary>
    public bool ShowCategoryColorAlways
    {
      get => (bool)GetValue(ShowCategoryColorAlwaysProperty);
      set => SetValue(ShowCategoryColorAlwaysProperty, value);
    }

    /// <summary>
    /// Gets if the painted category color ellipse should show or not.
    /// </summary>
    public bool IsCategoryEllipseVisible => ShowCategoryColorAlways || AppConfig.UserSettings.ShowCategoriesWithFileTypes;

    /// <summary>
    /// Gets if the category with or without icon string should show or not.
    /// </summary>
    public bool IsCategoryVisible => ShowCategory;

    public CategoryControl() => InitializeComponent();
  }
}
