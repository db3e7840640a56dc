/*
 * Holds per-extension totals for one file type and exposes them as bindable values, taking display
 * name, icon and drive size from a sample FileObject. Percent values are derived lazily from those
 * totals against the reference object's drive used space, then cached. Marking state is tallied
 * per extension in a static dictionary shared by all instances, so a mark set through one instance
 * shows in IsAnyItemMarked of another with the same Extension. MarkAll walks a folder tree and
 * sets Marked on matching files directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using CCSWE.Collections.ObjectModel;
using MelsaRa.DiskStat.LibEngine.DataStructures;
using MelsaRa.Shared.Lib.UI.MicroMVVM;

namespace MelsaRa.DiskStat.WinApp
{
  public class FileObjectType : ObservableObject
  {
    public string Extension { get; set; } = string.Empty;
    public FileObject ReferenceFileObject { get; set; }
    public long ExtensionsSizeOnDisk { get; set; }
    public long ExtensionsSize { get; set; }
    public long ExtensionsFileCount { get; set; }
    /// <summary>
    /// Shared by every instance and keyed by the extension string with the default, case-sensitive
    /// comparer.
    /// </summary>
    public static Dictionary<string, long> MarkedCountByExtension = new Dictionary<string, long>();

    /// <summary>
    /// True only when the shared tally for this extension exists and is above zero; a missing key
    /// reads as unmarked.
    /// </summary>
    public bool IsAnyItemMarked => MarkedCountByExtension.ContainsKey(this.Extension) && MarkedCountByExtension[this.Extension] > 0;

    /// <summary>
    /// -1 means not yet computed; once a value is stored it is returned on every later read, even
    /// if the totals change afterwards.
    /// </summary>
    private int _ProgressValueExtensionsSizeOnDisk = -1;
    public int ProgressValueExtensionsSizeOnDisk
    {
      get
      {
        // Truncates toward zero: 250 of 1000 used bytes gives 25, and 999 of 1000 gives 99.9,
        // stored as 99. While drive used space is 0 or unknown nothing is stored, so 0 is returned
        // and the next read tries again.
        if (_ProgressValueExtensionsSizeOnDisk < 0)
        {
          long driveUsedSpace = this.ReferenceFileObject?.DriveUsedSpace ?? 0;
          if (driveUsedSpace != 0)
          {
            this._ProgressValueExtensionsSizeOnDisk = (int)(driveUsedSpace != 0 ? 100.0 * this.ExtensionsSizeOnDisk / driveUsedSpace : 0.0);
          }
        }

        return _ProgressValueExtensionsSizeOnDisk >= 0 ? _ProgressValueExtensionsSizeOnDisk : 0;
      }
    }

    private int _ProgressValueExtensionsSize = -1;
    public int ProgressValueExtensionsSize
    {
      get
      {
        // Same caching scheme as the on-disk percentage, using ExtensionsSize instead.
        if (_ProgressValueExtensionsSize < 0)
        {
          long driveUsedSpace = this.ReferenceFileObject?.DriveUsedSpace ?? 0;
          if (driveUsedSpace != 0)
          {
            this._ProgressValueExtensionsSize = (int)(driveUsedSpace != 0 ? 100.0 * this.ExtensionsSize / driveUsedSpace : 0.0);
          }
        }

        return _ProgressValueExtensionsSize >= 0 ? _ProgressValueExtensionsSize : 0;
      }
    }

    public bool IsVolumeOrSubRoot => this.ReferenceFileObject?.IsVolumeOrSubRoot ?? false;

    public string FileTypeName => this.ReferenceFileObject?.FileTypeName ?? string.Empty;
    public string TypeForSorting => this.FileTypeName;

    public ImageSource IconPath => this.ReferenceFileObject?.IconPath;

    private bool? _Marked = false;
    public bool? Marked
    {
      get { return _Marked; }
      set
      {
        // The shared count moves by +1 when the value becomes true and by -1 when it leaves true;
        // a change between false and null leaves it.
        if (value != _Marked)
        {
          // Captured before the field changes so the tally can be compared against the previous
          // state.
          bool wasMarked = _Marked == true;
          _Marked = value;
          this.RaisePropertyChanged("Marked");
          if ((value == true) == wasMarked)
          {
            return;
          }

          if (MarkedCountByExtension.ContainsKey(this.Extension))
          {
            MarkedCountByExtension[this.Extension] = MarkedCountByExtension[this.Extension] + (value == true ? 1 : -1);
          }
          else
          {
            MarkedCountByExtension[this.Extension] = value == true ? 1 : -1;
          }
        }
      }
    }

    public bool IsControlActive => true;
    /// <summary>
    /// matches on fileTypeExtension, ignoring case
    /// </summary>
    private static bool IsFileTypeExtensionMatch(FileObject fileObject, string fileTypeExtension)
    {
      // Culture-aware and case-insensitive, so "JPG" matches "jpg"; two nulls compare equal.
      return (String.Compare(fileTypeExtension, fileObject.Extension, true) == 0);
    }

    public void MarkAll(FileObject root, bool value)
    {
      if (root != null)
      {
        // Iterative depth-first walk with an explicit stack seeded with the root; a null root does
        // nothing.
        Stack<FileObject> fileObjectStack = new Stack<FileObject>(Enumerable.Repeat(root, 1));
        while (fileObjectStack.Any())
        {
          FileObject item = fileObjectStack.Pop();
          // Only a folder with analysis data is scanned; a pushed sub-root or volume without it is
          // popped and skipped.
          if (item != null && item.HasFolderAnalysisData)
          {
            if (item?.Children != null && item.HasChildren)
            {
              foreach (FileObject fileObject in item.Children)
              {
                if (IsFileTypeExtensionMatch(fileObject, this.Extension))
                {
                  // Sets the file's own Marked flag, not the Marked property of this instance.
                  fileObject.Marked = value;
                }
              }
            }

            if (item?.SubFolders != null && item.HasSubFolders)
            {
              foreach (FileObject folder in item.SubFolders)
              {
                if (folder.HasFolderAnalysisData || folder.IsSubRoot || folder.IsVolume)
                {
                  fileObjectStack.Push(folder);
                }
              }
            }
          }
        }
      }
    }
    public override string ToString()
    {
      return this.FileTypeName;
    }
  }

  /// <summary>
  /// Observable list of file types; both constructors only forward to the base collection.
  /// </summary>
  public class FileObjectTypeCollection : SynchronizedObservableCollection<FileObjectType>
  {
    public FileObjectTypeCollection()
    {
    }

    public FileObjectTypeCollection(IEnumerable<FileObjectType> collection)
      : base(collection)
    {
    }
  }
}
