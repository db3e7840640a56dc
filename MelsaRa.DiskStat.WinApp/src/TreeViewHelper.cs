using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace MelsaRa.DiskStat.WinApp
{
 /// <summary>
/// TreeViewHelper
/// </summary>
public class TreeViewHelper
{
    /// <summary>
    /// Finds the TreeViewItem for a data item at any depth. Only generated containers are searched,
    /// so an item under a collapsed or virtualized branch gives null.
    /// </summary>
    public static TreeViewItem ContainerFromItem(System.Windows.Controls.TreeView treeView, object item)
    {
        // get the top level ItemsControl's item container generator to find all top level TreeViewItems
        TreeViewItem containerThatMightContainItem = (TreeViewItem)treeView.ItemContainerGenerator.ContainerFromItem(item);
        if (containerThatMightContainItem == null)
        {
            // Forces container generation for top-level items not laid out yet, then tries again.
            treeView.UpdateLayout();
            containerThatMightContainItem = (TreeViewItem)treeView.ItemContainerGenerator.ContainerFromItem(item);
        }

        if (containerThatMightContainItem != null)
            return containerThatMightContainItem;
        else
            return ContainerFromItem(treeView.ItemContainerGenerator, treeView.Items, item);
    }

    private static TreeViewItem ContainerFromItem(ItemContainerGenerator parentItemContainerGenerator, ItemCollection itemCollection, object item)
    {
        // Depth-first: each child's direct items are checked before going deeper, and the first
        // match wins.
        foreach (var curChildItem in itemCollection)
        {
            // look for the current child item among the children of the current parentItemContainerGenerator
            TreeViewItem parentContainer = (TreeViewItem)parentItemContainerGenerator.ContainerFromItem(curChildItem);
            // A null container means the branch is not generated, so its items are not searched.
            if (parentContainer != null)
            {
                // if the childContainer contains the item, return the current childContainer
                TreeViewItem childItemContainer = (TreeViewItem)parentContainer.ItemContainerGenerator.ContainerFromItem(item);
                if (childItemContainer != null)
                    return childItemContainer;

                TreeViewItem descendantContainer = ContainerFromItem(parentContainer.ItemContainerGenerator, parentContainer.Items, item);
                if (descendantContainer != null)
                    return descendantContainer;
            }
        }

        return null;
    }

    /// <summary>
    /// Works by index, so under virtualization it can scroll to items that have no container yet.
    /// Nothing happens if no VirtualizingPanel is found.
    /// </summary>
    public static void ScrollToIndex(DependencyObject listBox, int index)
    {
      VirtualizingPanel panel = FindVisualChild<VirtualizingPanel>(listBox);
      panel?.BringIndexIntoViewPublic(index);
    }

    /// <summary>
    /// Depth-first. The node itself is tested first, so passing a panel returns it.
    /// </summary>
    private static T FindVisualChild<T>(DependencyObject o) where T : class
    {
      //is the current item what we want?
      T t = o as T;

      if (t != null) return t;

      int vcc = VisualTreeHelper.GetChildrenCount(o);
      for (int i = 0; i < vcc; ++i)
      {
        //get child and recurse into it to check if it is what we want
        T result = FindVisualChild<T>(VisualTreeHelper.GetChild(o, i));
        if (result != null) return result;
      }
      return null;
    }

  }
}
