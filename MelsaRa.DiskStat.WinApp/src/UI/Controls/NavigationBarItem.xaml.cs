/*
 * Represents one entry of the navigation strip, with a FileObject as its DataContext. Its button
 * and its combo box each wrap a folder in a NavigationHistory and pass it to
 * UpdatePathEventCallback, which NavigationBar combines with FolderNavigation's callback.
 */
using MelsaRa.DiskStat.WinApp.Logic.Navigation;
using System;
using System.Windows;
using System.Windows.Controls;

namespace MelsaRa.DiskStat.WinApp.UI.Controls
{
    // inserted not in the folders structure

    /// <summary>
    /// Interaction logic for NavigationBarItem.xaml
    /// </summary>
    public partial class NavigationBarItem : UserControl
    {
        public Action<FolderNavigation.NavigationHistory> UpdatePathEventCallback { get; set; }

        public NavigationBarItem()
        {
            InitializeComponent();
        }

        void Button_Click(object sender, RoutedEventArgs e)
        {
            UpdatePathEventCallback?.Invoke(new FolderNavigation.NavigationHistory { FileObject = (FileObject)DataContext });
        }

        void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A cleared selection, or one that is not a FileObject, still raises the callback, but
            // with a null FileObject.
            var folder = (sender as ComboBox)?.SelectedItem as FileObject;
            UpdatePathEventCallback?.Invoke(new FolderNavigation.NavigationHistory { FileObject = folder });
        }
    }
}
