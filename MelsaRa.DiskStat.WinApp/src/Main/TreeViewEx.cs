/*
 * Finds the container of an item anywhere below a tree root by depth-first search through
 * containers that have already been generated. Branches without generated containers are not
 * searched, so null can come back for an item that exists in the data.
 */
using System.Windows.Controls;

namespace MelsaRa.DiskStat.WinApp.Main
{
    public static class TreeViewEx
    {
        /// <summary>Search for an item by recursively looking in child item.</summary>
        /// <returns>The first tree view item that match.</returns>
        public static TreeViewItem ContainerFromItemRecursive(this ItemContainerGenerator root, object item)
        {
            if (item == null)
                return null;
            // A match at the current level is returned before any child branch is searched.
            if (root.ContainerFromItem(item) is TreeViewItem container)
                return container;
            foreach (object obj in root.Items)
            {
                if (root.ContainerFromItem(obj) is TreeViewItem childContainer)
                {
                    var result = childContainer.ItemContainerGenerator.ContainerFromItemRecursive(item);
                    if (result != null)
                        return result;
                }
            }
            return null;
        }
    }
}
