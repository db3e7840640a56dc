using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using MelsaRa.DiskStat.WinApp.Logic;
using MelsaRa.DiskStat.WinApp.Main;
using static MelsaRa.DiskStat.WinApp.Main.Content;

namespace MelsaRa.DiskStat.WinApp.UI.MainControls
{
    /// <summary>
    /// Interaction logic for TreeControl.xaml
    /// </summary>
    public partial class TreeControl : UserControl
    {
        #region Properties

        public FileObject SelectedItem => TreeViewControl.SelectedItem as FileObject;

        public bool? IsSelectedItemExpanded
        {
            get => TreeViewEx.ContainerFromItemRecursive(TreeViewControl.ItemContainerGenerator, SelectedItem)?.IsExpanded;
            set
            {
                var tvItem = TreeViewEx.ContainerFromItemRecursive(TreeViewControl.ItemContainerGenerator, SelectedItem);
                // Writes only when the state differs; a null value collapses the item, since only
                // true expands it. With no selection or no generated container, nothing happens.
                // SetCurrentValue keeps the item's IsExpanded binding to the FileObject.
                if (tvItem is not null && tvItem.IsExpanded != value)
                    tvItem.SetCurrentValue(TreeViewItem.IsExpandedProperty, value == true);
            }
        }

        public ItemContainerGenerator ItemContainerGenerator => TreeViewControl.ItemContainerGenerator;
        #endregion

        public TreeControl()
        {
            InitializeComponent();
        }
        
        /// <summary>
        /// Clicking the entry that is already selected raises no SelectedItemChanged, so the chosen
        /// folder is sent again here.
        /// </summary>
        private void DiskStatTree_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            TreeViewItem_Selected(sender, e);
        }

        private void TreeViewItem_OnPreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // OriginalSource is usually a visual inside the item, such as its text, so walk up to
            // the owning TreeViewItem.
            var treeViewItem = GetParent<TreeViewItem>((DependencyObject)e.OriginalSource);
            if (treeViewItem is not null && treeViewItem.DataContext is FileObject fileObject)
            {
                // The clicked entry becomes the chosen folder before the context menu opens, so
                // the menu acts on the entry under the cursor rather than on the previous
                // selection.
                MainWindow.ThisMainWindow?.DiskStatContent.SelectFolder(fileObject, SelectedFolderSourceType.TreeView);
                
                treeViewItem.Focus();

                // Marking the event handled stops the tree's own right-button handling for this
                // entry.
                e.Handled = true;
            }
        }

        /// <summary>
        /// Expand the Roots Element
        /// </summary>
        public void ExpandRoot()
        {
            ExpandSubRoot(FileObject.Computer);

            var localDrivesTreeViewItem = ExpandSubRoot(FileObject.LocalDrives);
            if (localDrivesTreeViewItem is not null && localDrivesTreeViewItem.Items.Count > 0)
            {
                // Selects the first entry under the local drives group, when it holds one, and
                // tells the main view which folder is chosen.
                var tvLocalDrive = TreeViewHelper.ContainerFromItem(TreeViewControl, localDrivesTreeViewItem.Items.GetItemAt(0));

                if (tvLocalDrive is not null)
                {
                    tvLocalDrive.IsSelected = true;
                    SelectFolderFromTreeView();
                }
            }

            ExpandSubRoot(FileObject.NetworkDrives);
            ExpandSubRoot(FileObject.LoadedDrives);
            ExpandSubRoot(FileObject.DiskImageDrives);
        }

        /// <summary>
        /// Expand a subroot
        /// </summary>
        /// <param name="subRoot">The subroot.</param>
        public TreeViewItem? ExpandSubRoot(FileObject subRoot)
        {
            TreeViewItem? tvRoot = null;
            if (subRoot is not null)
            {
                tvRoot = TreeViewHelper.ContainerFromItem(TreeViewControl, subRoot);
                if (tvRoot is not null)
                {
                    // A group with a null or empty Children list is hidden, as is one whose
                    // HasChildren is false.
                    if (subRoot.HasChildren && subRoot.Children?.Count > 0)
                    {
                        tvRoot.Visibility = Visibility.Visible;
                        tvRoot.SetCurrentValue(TreeViewItem.IsExpandedProperty, true);
                    }
                    else
                        tvRoot.Visibility = Visibility.Collapsed;
                }
            }

            // The container is returned even when it was hidden. It is null when subRoot is null
            // or its container has not been generated yet.
            return tvRoot;
        }

        private void DiskStatTree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            SelectFolderFromTreeView();
        }

        private void TreeViewItem_Selected(object sender, RoutedEventArgs e)
        {
            SelectFolderFromTreeView();
        }

        private void SelectFolderFromTreeView()
        {
            // With no selection this passes null on to SelectFolder.
            var selectedFileObject = TreeViewControl.SelectedItem as FileObject;
            MainWindow.ThisMainWindow?.DiskStatContent.SelectFolder(selectedFileObject, SelectedFolderSourceType.TreeView);
        }

        private void TreeViewItem_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (sender is not TreeViewItem treeViewItem)
                return;

            // The menu is rebuilt on every right-button release, so it always matches this entry.
            if (treeViewItem.DataContext is FileObject fileObject)
                treeViewItem.ContextMenu =
                    MainWindow.ThisMainWindow?.DiskStatContent.GetContextMenu(ContextMenuType.TreeView,
                        new FileObjectCollection() { fileObject });
        }


        public void DiskStatTree_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (TreeViewControl.SelectedItem is FileObject fileObject)
                MainWindow.ThisMainWindow?.DiskStatContent.HandlePreviewKeyDown(new FileObjectCollection() { fileObject }, e);
        }

        #region Helpers

        /// <summary>
        /// Get the nearest element of type <typeparamref name="T"/> in the visual tree, starting at <paramref name="d"/> and walking up its parents.
        /// </summary>
        /// <param name="d">The element used as the starting point.</param>
        /// <returns>
        /// The found element or <c>null</c>. 
        /// </returns>
        private T? GetParent<T>(DependencyObject? d) where T : class
        {
            // The starting element itself is returned if it is already a T.
            while (d is not null && d is not T)
                d = VisualTreeHelper.GetParent(d);

            return d as T;
        }

        #endregion

    }
}
