using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Interop;
using Drawing = System.Drawing;
using System.Windows;

namespace MelsaRa.DiskStat.WinApp.Helpers
{
    public static class DataGridEx
    {
        /// <summary>
        /// Every column is collapsed to zero and laid out, then set to Auto and laid out again, so
        /// each width is measured fresh from the current content. Must run on the UI thread.
        /// </summary>
        public static void AutoResizeColumnWidths(this DataGrid dataGrid)
        {
            foreach (var column in dataGrid.Columns)
            {
                // column.Width.Value is too small so the column becomes invisible
                column.Width = 0;
            }

            // we need to update the view here because the column widths become and remain locked otherwise.
            dataGrid.UpdateLayout();

            foreach (var column in dataGrid.Columns)
            {
                // column.Width.Value is back to normal
                column.Width = DataGridLength.Auto;
            }

            // we need to update the view here because the column widths become and remain locked otherwise.
            dataGrid.UpdateLayout();
        }
    }
}
