/*
 * Fills a DataGrid with one row per excluded folder path, with the collection itself serving as
 * the grid's items source.
 */
using System;
using System.IO;
using System.Windows.Controls;
using MelsaRa.DiskStat.LibEngine.DataStructures;
using MelsaRa.Shared.Lib.UI.MicroMVVM;

namespace MelsaRa.DiskStat.WinApp.ViewModels
{
  public class ExcludedFolderViewModelCollection : System.Collections.ObjectModel.ObservableCollection<ExcludedFolderViewModel>
  {
    DataGrid DataGrid;

    public void InitListView(DataGrid dataGrid, ExcludedFileObjectCollection excludedFiles)
    {
      // The grid must be non-null; it is bound before the reset so that clearing and refilling
      // show directly in the grid.
      this.DataGrid = dataGrid ?? throw new ArgumentNullException("dataGrid");

      this.DataGrid.ItemsSource = this;
      this.Clear();

      this.Init(excludedFiles);
    }

    private void Init(ExcludedFileObjectCollection excludedFiles)
    {
      // A null exclusion list leaves the grid empty.
      if (excludedFiles != null)
      {
        foreach (string folder in excludedFiles)
        {
          this.Add(new ExcludedFolderViewModel() { ExcludedFolder = folder });
        }
      }
    }
  }

  public class ExcludedFolderViewModel : ObservableObject
  {
    public string ExcludedFolder { get; set; } = string.Empty;
    public string Path { get { return ExcludedFolder; } }


  }
}
