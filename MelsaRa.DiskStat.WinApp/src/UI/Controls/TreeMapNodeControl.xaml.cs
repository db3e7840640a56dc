/*
 * A recursive tree map cell. Each node draws one FileObject and divides its inner grid among
 * children in proportion to their size on disk. Update clears the grid, then adds one child node
 * per large child, plus one summary node for the combined small children. AddContainer flips
 * IsVertical and increments Level for each child and calls its Update, so layout alternates
 * between columns and rows and stops at MaxDepth. A double click on a node opens it in the list,
 * and a right click selects it in the tree map and shows the tree map context menu.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using MelsaRa.DiskStat.LibEngine.Configuration;
using MelsaRa.DiskStat.WinApp.Logic;
using static MelsaRa.DiskStat.WinApp.Main.Content;
using MelsaRa.DiskStat.WinApp.Properties;
using MelsaRa.Shared.Lib.UI.Converter;
using MelsaRa.Shared.Lib.UI.Support;
using UserControl = System.Windows.Controls.UserControl;

namespace MelsaRa.DiskStat.WinApp.UI.Controls
{
    /// <summary>
    /// Interaction logic for TreeMapNodeControl.xaml
    /// </summary>
    public partial class TreeMapNodeControl : UserControl
    {
        public TreeMapNodeControl()
        {
            InitializeComponent();
        }

        public bool IsVertical
        {
            get => (bool)GetValue(IsVerticalProperty);
            set => SetValue(IsVerticalProperty, value);
        }

        /// <summary>
        /// The default false lays children out in rows, and each child level then switches to
        /// columns and back.
        /// </summary>
        public static readonly System.Windows.DependencyProperty IsVerticalProperty = System.Windows.DependencyProperty.Register(nameof(IsVertical), typeof(bool), typeof(TreeMapNodeControl));

        public int Level
        {
            get => (int)GetValue(LevelProperty);
            set => SetValue(LevelProperty, value);
        }

        public static readonly System.Windows.DependencyProperty LevelProperty = System.Windows.DependencyProperty.Register(nameof(Level), typeof(int), typeof(TreeMapNodeControl));

        /// <summary>
        /// RemainingElements and RemainingSize are only used by summary nodes, whose DataContext is
        /// not a FileObject. AddContainer sets them before calling Update.
        /// </summary>
        public long RemainingElements { get; set; } = 0;

        public long RemainingSize { get; set; } = 0;

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            // Hides the name and size text when the node is narrower or shorter than the
            // configured minimum, so tiny cells show only their background.
            FileNameGrid.Visibility = IsSmall(sizeInfo.NewSize) ? Visibility.Collapsed : Visibility.Visible;
            base.OnRenderSizeChanged(sizeInfo);
        }

        private bool IsSmall(Size newSize)
        {
            return newSize.Width < AppConfig.UserSettings.TreeMapSettings.MinSizeForShowingWidth || newSize.Height < AppConfig.UserSettings.TreeMapSettings.MinSizeForShowingHeight;
        }

        public void Update()
        {
            // Opacity decreases linearly with depth. For example, Level 2 with MaxDepth 4 gives 1
            // - 2/4 = 0.5, while level 0 is fully opaque.
            var background = new SolidColorBrush((Color)Application.Current.MainWindow.FindResource(@"TreeMapBackgroundColor")) { Opacity = 1 - (Level / (double)AppConfig.UserSettings.TreeMapSettings.MaxDepth) };
            Border.Background = background;

            // A node without a FileObject is the summary of ignored children. If it has nothing to
            // show, it hides its text too.
            if (!(DataContext is FileObject fileObject))
            {
                if (RemainingElements > 0 || RemainingSize > 0)
                {
                    FileNameControl.Visibility = Visibility.Collapsed;
                    ElementsTextBlock.Visibility = Visibility.Visible;
                    ElementsTextBlock.Text = string.Format(Properties.Resources.TreeMapNodeControl_Elements, RemainingElements);
                    SizeTextBlock.Text = Converter.ConvertBytes(RemainingSize);
                }
                else
                {
                    FileNameGrid.Visibility = Visibility.Collapsed;
                }

                return;
            }

            FileNameControl.FileName = fileObject.Name ?? string.Empty;
            SizeTextBlock.Text = Converter.ConvertBytes(fileObject.SizeOnDisk ?? 0);

            // Clearing first means a repeated Update rebuilds the children instead of adding them
            // a second time.
            Container.Children.Clear();
            Container.RowDefinitions.Clear();
            Container.ColumnDefinitions.Clear();

            if (!fileObject.IsFolderAnalyzed)
            {
                return;
            }

            if (Level >= AppConfig.UserSettings.TreeMapSettings.MaxDepth)
            {
                return;
            }

            var totalSize = fileObject.SizeOnDisk ?? 0;
            // Stops before the division below, so a zero size never reaches the ratio.
            if (totalSize <= 0)
            {
                return;
            }

            var count = 0;
            double percentageIgnored = 0;
            long sizeIgnored = 0;
            long elementsIgnored = 0;

            if (fileObject.Children != null)
            {
                // Largest children come first and so take the lowest row or column indices.
                // Children of size 0 are skipped and are counted neither as shown nor as ignored.
                foreach (var child in fileObject.Children.OrderByDescending(p => p.SizeOnDisk))
                {
                    var childSize = child?.SizeOnDisk ?? 0;
                    if (childSize != 0)
                    {
                        var ratio = childSize / (double)totalSize;
                        // ratio is a fraction of the parent. For example, a 5-byte child of a
                        // 1000-byte folder gives 0.005 and is ignored when that is at or below
                        // IgnoreBelowPercentage. A 300-byte child gives 0.3 and gets its own cell.
                        if (ratio <= AppConfig.UserSettings.TreeMapSettings.IgnoreBelowPercentage)
                        {
                            percentageIgnored += ratio;
                            sizeIgnored += (child?.SizeOnDisk ?? 0);
                            elementsIgnored++;
                        }
                        else
                        {
                            AddContainer(child, ratio, totalSize, count);
                            count++;
                        }
                    }
                }
            }

            // Small children get one combined cell only when their total share reaches the
            // configured level. Otherwise their space is simply not drawn.
            if (percentageIgnored >= AppConfig.UserSettings.TreeMapSettings.SummarizedContainerAbovePercentage)
            {
                AddContainer(null, percentageIgnored, totalSize, count, elementsIgnored, sizeIgnored);
            }
        }

        private void AddContainer(FileObject child, double ratio, long totalSize, int count, long remainingElements = 0, long remainingSize = 0)
        {
            // Star lengths are relative to each other. Cells with ratios 0.3 and 0.2 get space in
            // a 3:2 proportion of the grid.
            var gridLength = new GridLength(ratio, GridUnitType.Star);

            if (IsVertical)
            {
                Container.ColumnDefinitions.Add(new ColumnDefinition() { Width = gridLength });
            }
            else
            {
                Container.RowDefinitions.Add(new RowDefinition() { Height = gridLength });
            }

            // Flipping IsVertical alternates columns and rows per level. Level + 1 drives both the
            // fading and the MaxDepth stop.
            var control = new TreeMapNodeControl() { DataContext = child, RemainingElements = remainingElements, RemainingSize = remainingSize, Level = Level + 1, IsVertical = !IsVertical };

            Container.Children.Add(control);

            if (IsVertical)
            {
                Grid.SetColumn(control, count);
            }
            else
            {
                Grid.SetRow(control, count);
            }

            // Update runs after the control is placed in the grid, and it recurses into the
            // child's own children.
            control.Update();
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount > 1)
            {
                using (new WaitCursor())
                {
                    var mainWindow = Main.MainWindow.ThisMainWindow;

                    // For a summary node, the as-cast passes null.
                    mainWindow?.DiskStatContent.OpenFileOrFolderInList(DataContext as FileObject, SelectedFolderSourceType.DataGrid);
                }

                e.Handled = true;
            }
        }

        private void Border_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            // A summary node has no FileObject, so it gets no menu.
            var fileObject = (FileObject)DataContext;

            if (fileObject == null)
            {
                return;
            }

            if (Main.MainWindow.ThisMainWindow == null)
            {
                return;
            }

            // The right-clicked node becomes the item the tree map menu acts on.
            if (Main.MainWindow.ThisMainWindow?.DiskStatContent.TreeMapControl != null)
            {
                Main.MainWindow.ThisMainWindow.DiskStatContent.TreeMapControl.SelectedItem = fileObject;
            }

            var mainWindow = Main.MainWindow.ThisMainWindow;

            var border = sender as Border;

            var contextMenu = mainWindow?.DiskStatContent.GetContextMenu(ContextMenuType.TreeMap, new FileObjectCollection { fileObject });

            if (contextMenu != null)
            {
                // Anchoring the menu to the clicked border opens it at that cell.
                contextMenu.PlacementTarget = border;
                contextMenu.IsOpen = true;
                e.Handled = true;
            }
        }
    }
}
