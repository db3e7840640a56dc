/*
 * Exposes a Filter's settings as bindable properties and builds a short text summary of them. Each
 * setter writes straight into the wrapped Filter and raises change notification for its own
 * property only, so the derived HasData and CheckSubFolders are not announced when their inputs
 * change.
 */
using System;
using MelsaRa.DiskStat.LibEngine.DataStructures;
using MelsaRa.Shared.Lib.UI.MicroMVVM;

namespace MelsaRa.DiskStat.WinApp.ViewModels
{
  public class FilterVM : ObservableObject
  {
    public Filter Filter { get; private set; }

    public FilterVM(Filter filter)
    {
      this.Filter = filter;
    }

    /// <summary>
    /// Each assignment goes through a setter, so the Filter is updated and a change is raised for
    /// all five properties, even when a value is already at its default.
    /// </summary>
    public void Reset()
    {
      this.Pattern = string.Empty;
      this.Scope = FilterScopeEnum.CurrentFolder;
      this.DateModified = FilterDateModifiedEnum.None;
      this.Size = FilterSizeEnum.None;
      this.FileCategory = null;
    }

    public override string ToString()
    {
      string text = string.Empty;
      if (this.HasData)
      {
        // Example: pattern "*.tmp" with all-subfolders scope and a size limit gives the pattern, a
        // space, then the scope and size texts run together, trimmed at both ends; an empty
        // pattern uses the no-pattern text instead.
        text += !string.IsNullOrEmpty(this.Pattern) ? this.Pattern : WinApp.Properties.Resources.FilterVM_Filter_NoPattern;
        text += " ";
        text += this.Scope == FilterScopeEnum.AllSubFolders ? WinApp.Properties.Resources.FilterVM_Filter_ScopeAllSubFolders : string.Empty;
        text += (this.Size != FilterSizeEnum.None ? WinApp.Properties.Resources.FilterVM_Filter_HasSize : string.Empty);
        text += (this.DateModified != FilterDateModifiedEnum.None ? WinApp.Properties.Resources.FilterVM_Filter_HasDateModified : string.Empty);
        text += (this.FileCategory != null ? WinApp.Properties.Resources.FilterVM_Filter_HasFileCategory : string.Empty);
        text = text.Trim();
      }

      // Also covers a filter without data, which is summarised with the has-data resource text.
      if (string.IsNullOrEmpty(text))
        text = WinApp.Properties.Resources.FilterVM_Filter_HasData;

      return text;
    }

    public bool HasData => this.Filter.HasData;

    public string Pattern
    {
      get { return this.Filter.Pattern; }
      set
      {
        this.Filter.Pattern = value;
        this.RaisePropertyChanged("Pattern");
      }
    }

    public FilterScopeEnum Scope
    {
      get { return this.Filter.Scope; }
      set
      {
        this.Filter.Scope = value;
        this.RaisePropertyChanged("Scope");
      }
    }

    public FilterDateModifiedEnum DateModified
    {
      get { return this.Filter.DateModified; }
      set
      {
        this.Filter.DateModified = value;
        this.RaisePropertyChanged("DateModified");
      }
    }

    public FilterSizeEnum Size
    {
      get { return this.Filter.Size; }
      set
      {
        this.Filter.Size = value;
        this.RaisePropertyChanged("Size");
      }
    }

    public FileCategory FileCategory
    {
      get { return this.Filter.FileCategory; }
      set
      {
        this.Filter.FileCategory = value;
        this.RaisePropertyChanged("FileCategory");
      }
    }

    public bool CheckSubFolders => this.Filter.CheckSubFolders;
  }
}
