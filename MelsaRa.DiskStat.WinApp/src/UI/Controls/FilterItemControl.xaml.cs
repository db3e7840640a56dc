/*
 * One saved-filter entry, whose two buttons pass its FilterVM DataContext to the select or delete
 * callback set by its owner. A null DataContext is passed on as null; any other type makes the
 * cast throw.
 */
using MelsaRa.DiskStat.WinApp.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;

namespace MelsaRa.DiskStat.WinApp.UI.Controls
{
    public partial class FilterItemControl : UserControl
    {
        public Action<FilterVM> SelectFilterCallback { get; set; }
        
        public Action<FilterVM> DeleteFilterCallback { get; set; }

        public FilterItemControl()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            SelectFilterCallback?.Invoke((FilterVM)DataContext);
        }

        private void FilterDelete_Click(object sender, RoutedEventArgs e)
        {
            DeleteFilterCallback?.Invoke((FilterVM)DataContext);
        }
    }
}
