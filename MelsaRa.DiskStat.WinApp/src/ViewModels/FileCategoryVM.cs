/*
 * Wraps FileCategory objects for editing in the UI, converting their lists of files, paths and
 * extensions to and from text. Getters join entries with commas, while setters split files and
 * paths on line breaks and extensions on commas or line breaks, dropping empty entries and
 * case-insensitive duplicates. Writes go straight into the wrapped FileCategory, and no setter
 * raises change notifications. The collection builds these wrappers and finds the position of a
 * given category.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelsaRa.DiskStat.LibEngine.DataStructures;
using MelsaRa.Shared.Lib.UI.MicroMVVM;
using System.Windows.Resources;
using System.Text.RegularExpressions;

namespace MelsaRa.DiskStat.WinApp.ViewModels
{
  public class FileCategoryVMCollection : System.Collections.ObjectModel.ObservableCollection<FileCategoryVM>
  {

    public int GetIndex(FileCategory fileCategory)
    {
      // Returns 0 for a null category or no match, which looks the same as a match at the first
      // position.
      if (fileCategory == null)
        return 0;

      int index = 0;
      foreach (FileCategoryVM item in this)
      {
        if (item.FileCategory == fileCategory)
          return index;

        index += 1;
      }

      return 0;
    }

    public void AddRange(FileCategoryCollection fileCategories)
    {
      // Appends one wrapper per category without clearing existing entries.
      foreach (var item in fileCategories)
      {
        this.Add(new FileCategoryVM(item));
      }
    }
  }

  public class FileCategoryVM : ObservableObject
  {
    public FileCategory FileCategory { get; private set; }
    /// <summary>
    /// Allows only ASCII letters, digits, commas, spaces, CR and LF, and needs at least one
    /// character, so an empty string or one containing a dot fails.
    /// </summary>
    private static readonly Regex _regex = new Regex("^[0-9a-zA-Z,\r\n ]+$");
    /// <summary>
    /// Line-break joined forms; unlike the comma-joined Files and Paths getters, these round-trip
    /// through the setters, which split only on line breaks.
    /// </summary>
    public string FilesWithNL => FileCategory?.Files == null ? "" : String.Join(Environment.NewLine, FileCategory.Files);
    public string PathsWithNL => FileCategory?.Paths == null ? "" : String.Join(Environment.NewLine, FileCategory.Paths);
    public string Files
    {
      get { return FileCategory?.Files == null ? "" : String.Join(", ", FileCategory.Files); }
      set
      {
        // Expects one entry per line; commas are not separators here. Null text clears the list and
        // empty lines are dropped.
        if (value != null && FileCategory != null)
        {
          string[] files = value.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);
          FileCategory.Files = new System.Collections.Generic.List<string>();
          foreach (var item in files)
          {
            if (!string.IsNullOrEmpty(item) && !FileCategory.Files.Contains(item, StringComparer.InvariantCultureIgnoreCase))
              FileCategory.Files.Add(item);
          }
        }
        else if(FileCategory != null)
          FileCategory.Files = null;
      }
    }

    public string Paths
    {
      get { return FileCategory?.Paths == null ? "" : String.Join(", ", FileCategory.Paths); }
      set
      {
        // Same rules as Files: null text clears the list, empty lines are dropped, and a later
        // line equal to an earlier one ignoring case is skipped.
        if (value != null && FileCategory != null)
        {
          string[] paths = value.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);
          FileCategory.Paths = new System.Collections.Generic.List<string>();
          foreach (var item in paths)
          {
            if (!string.IsNullOrEmpty(item) && !FileCategory.Paths.Contains(item, StringComparer.InvariantCultureIgnoreCase))
              FileCategory.Paths.Add(item);
          }
        }
        else if (FileCategory != null)
          FileCategory.Paths = null;
      }
    }

    public string Extensions
    {
      get { return FileCategory?.Extensions == null ? "" : String.Join(", ", FileCategory.Extensions); }
      set
      {
        // Text failing the pattern, including an empty string, sets Extensions to null instead of
        // being ignored. Example: "jpg, PNG\r\npng" loses its spaces, becomes "jpg,PNG,png", and
        // is stored as jpg and PNG, the final png being a case-insensitive duplicate.
        if (value != null && IsTextAllowedInFileExtensions(value))
        {
          string[] extensions = value.Replace(" ", "").Replace("\r\n", ",").Split(',');
          if (FileCategory != null)
          {
            FileCategory.Extensions = new System.Collections.Generic.List<string>();
            foreach (var item in extensions)
            {
              if (!string.IsNullOrEmpty(item) && !FileCategory.Extensions.Contains(item, StringComparer.InvariantCultureIgnoreCase))
                FileCategory.Extensions.Add(item);
            }
          }
        }
        else if (FileCategory != null)
          FileCategory.Extensions = null;
      }
    }

    public static bool IsTextAllowedInFileExtensions(string text)
    {
      return _regex.IsMatch(text);
    }

    public FileCategory.CategoryType? FileType => FileCategory?.Category;

    public string Name
    {
      // The setter writes FileCategory.Name, but the getter shows that name only for the Custom
      // type; other types show a fixed resource text.
      get { return TextFromType; }
      set
      {
        if (FileCategory != null)
          FileCategory.Name = value ?? string.Empty;
      }
    }

    /// <summary>
    /// Stored on the wrapper only, not in FileCategory.
    /// </summary>
    public bool Enabled { get; set; } = true;
    private string TextFromType
    {
      get
      {
        switch (this.FileType)
        {
          case MelsaRa.DiskStat.LibEngine.DataStructures.FileCategory.CategoryType.Photo:
            return WinApp.Properties.Resources.Category_Photo;
          case MelsaRa.DiskStat.LibEngine.DataStructures.FileCategory.CategoryType.PhotoRaw:
            return WinApp.Properties.Resources.Category_PhotoRaw;
          case MelsaRa.DiskStat.LibEngine.DataStructures.FileCategory.CategoryType.Picture:
            return WinApp.Properties.Resources.Category_Picture;
          case MelsaRa.DiskStat.LibEngine.DataStructures.FileCategory.CategoryType.Video:
            return WinApp.Properties.Resources.Category_Video;
          case MelsaRa.DiskStat.LibEngine.DataStructures.FileCategory.CategoryType.Music:
            return WinApp.Properties.Resources.Category_Music;
          case MelsaRa.DiskStat.LibEngine.DataStructures.FileCategory.CategoryType.Document:
            return WinApp.Properties.Resources.Category_Document;
          case MelsaRa.DiskStat.LibEngine.DataStructures.FileCategory.CategoryType.File:
            return WinApp.Properties.Resources.Category_File;
          case MelsaRa.DiskStat.LibEngine.DataStructures.FileCategory.CategoryType.Application:
            return WinApp.Properties.Resources.Category_Application;
          case MelsaRa.DiskStat.LibEngine.DataStructures.FileCategory.CategoryType.System:
            return WinApp.Properties.Resources.Category_System;
          case MelsaRa.DiskStat.LibEngine.DataStructures.FileCategory.CategoryType.StoreApp:
            return WinApp.Properties.Resources.Category_StoreApp;
          case MelsaRa.DiskStat.LibEngine.DataStructures.FileCategory.CategoryType.Custom:
            return FileCategory?.Name;
          // Also reached when there is no FileCategory, since FileType is then null.
          case MelsaRa.DiskStat.LibEngine.DataStructures.FileCategory.CategoryType.None:
          default:
            return WinApp.Properties.Resources.Category_AllFiles;
        }
      }
    }


    public FileCategoryVM(FileCategory fileCategory)
    {
      // The category may be null; every member then falls back to empty text or does nothing, and
      // Name shows the all-files text.
      this.FileCategory = fileCategory;
    }
  }

  public class ComboData
  {
    public int Id { get; set; }
    public string Value { get; set; } = string.Empty;
  }
}
