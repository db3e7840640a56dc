/*
 * A DataGrid that remembers the sort for each items source it has shown and puts it back when that
 * source returns. OnSorting and Sort both end in UpdateSorting, which copies the view's current
 * SortDescriptions into a dictionary keyed by the source and also keeps them as the most recent
 * sort. When ItemsSource changes, OnItemsSourceChanged uses one of three sorts for the new source:
 * its own saved sort, else the most recent sort, else the default columns last given to Sort. The
 * grid also applies an optional row filter, jumps to rows by typing their leading characters, and
 * reports the selected FileObjects.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using MelsaRa.DiskStat.WinApp.Logic;

namespace MelsaRa.DiskStat.WinApp.UI.Controls
{
    /// <summary>
    /// Tracks sort descriptions for different collections to restore them
    /// </summary>
    public class SortKeepingDataGrid : DataGrid
    {
        /// <summary>
        /// Keyed by the ItemsSource object itself, so a source counts as the same only when the
        /// same collection instance comes back. Each value is a copy of the view's descriptions
        /// taken by UpdateSorting, so later changes to the view don't alter it.
        /// </summary>
        private readonly Dictionary<object, List<SortDescription>> SortDescriptions = new Dictionary<object, List<SortDescription>>();

        protected override void OnSorting(DataGridSortingEventArgs eventArgs)
        {
            // The base call applies the clicked column's sort to the view, so the snapshot below
            // records the new order and not the old one.
            base.OnSorting(eventArgs);
            UpdateSorting();
        }

        /// <summary>
        /// Only read when ItemsSource changes and in RefreshFilter. Assigning it alone leaves the
        /// current view unfiltered until one of those runs.
        /// </summary>
        public Func<object, bool> FilterItemCallback;

        /// <summary>
        /// Default primary column index, used for a new source only when no sort has been recorded
        /// yet. It is set by Sort when setDefault is true.
        /// </summary>
        private int defaultColumnIndexFirst;

        /// <summary>
        /// -1 means there is no secondary sort column. Sort checks for exactly this value.
        /// </summary>
        private int defaultColumnIndexSecond = -1;

        private ListSortDirection defaultSortDirectionFirst;

        private ListSortDirection defaultSortDirectionSecond;

        /// <summary>
        /// Refers to the same list stored in SortDescriptions for the source sorted most recently.
        /// It carries that sort over to sources the grid has not seen before.
        /// </summary>
        private List<SortDescription> LastSortDescription;

        protected override void OnItemsSourceChanged(System.Collections.IEnumerable oldValue, System.Collections.IEnumerable newValue)
        {
            base.OnItemsSourceChanged(oldValue, newValue);

            if (newValue == null)
            {
                return;
            }

            var collectionView = CollectionViewSource.GetDefaultView(newValue);
            // Leftover descriptions from an earlier use of the shared default view would mix with
            // the restored sort, so they are cleared first.
            collectionView.SortDescriptions.Clear();
            collectionView.Filter = FilterItemCallback != null ? FilterItemCallback.Invoke : (Predicate<object>)null;

            // The saved sort is restored in its recorded order, so the primary key stays first.
            // Columns whose SortMemberPath matches get their header arrow set again.
            if (SortDescriptions.ContainsKey(newValue))
            {
                foreach (var description in SortDescriptions[newValue])
                {
                    collectionView.SortDescriptions.Add(description);

                    var column = Columns.FirstOrDefault(c => c.SortMemberPath == description.PropertyName);

                    if (column != null)
                    {
                        column.SortDirection = description.Direction;
                    }
                }
            }
            else
            {
                // For a new source, the most recent sort is applied, and UpdateSorting then stores
                // it under the new source. Later sorting on one source then doesn't change what
                // the other gets back.
                if (LastSortDescription != null)
                {
                    foreach (var description in LastSortDescription)
                    {
                        collectionView.SortDescriptions.Add(description);

                        var column = Columns.FirstOrDefault(c => c.SortMemberPath == description.PropertyName);

                        if (column != null)
                        {
                            column.SortDirection = description.Direction;
                        }
                    }

                    Items.Refresh();

                    UpdateSorting();
                }
                else
                {
                    // setDefault is false so that this fallback does not overwrite the defaults it
                    // reads.
                    Sort(defaultColumnIndexFirst, defaultSortDirectionFirst, defaultColumnIndexSecond, defaultSortDirectionSecond, false);
                }
            }
        }

        private void UpdateSorting()
        {
            if (ItemsSource != null)
            {
                var collectionView = CollectionViewSource.GetDefaultView(ItemsSource);
                // Stores a copy of the view's descriptions, not the live collection, because the
                // live one is cleared on the next source change.
                SortDescriptions[ItemsSource] = new List<SortDescription>(collectionView.SortDescriptions);
                LastSortDescription = SortDescriptions[ItemsSource];
            }
        }

        /// <summary>
        /// The column indices must be valid positions in Columns, because they are used directly as
        /// indexers. Passing -1 as columnIndexSecond gives a sort on one column only.
        /// </summary>
        public void Sort(int columnIndexFirst = 0, ListSortDirection sortDirectionFirst = ListSortDirection.Ascending, int columnIndexSecond = -1, ListSortDirection sortDirectionSecond = ListSortDirection.Ascending, bool setDefault = true)
        {
            if (setDefault)
            {
                defaultColumnIndexFirst = columnIndexFirst;
                defaultSortDirectionFirst = sortDirectionFirst;
                defaultColumnIndexSecond = columnIndexSecond;
                defaultSortDirectionSecond = sortDirectionSecond;
            }

            var firstSortColumn = Columns[columnIndexFirst];

            Items.SortDescriptions.Clear();

            // Clearing every header arrow first leaves arrows only on the one or two columns
            // sorted below.
            foreach (DataGridColumn column in Columns)
            {
                column.SortDirection = null;
            }

            Items.SortDescriptions.Add(new SortDescription(firstSortColumn.SortMemberPath, sortDirectionFirst));
            firstSortColumn.SortDirection = sortDirectionFirst;

            if (columnIndexSecond != -1)
            {
                var secondSortColumn = Columns[columnIndexSecond];

                Items.SortDescriptions.Add(new SortDescription(secondSortColumn.SortMemberPath, sortDirectionSecond));
                secondSortColumn.SortDirection = sortDirectionSecond;
            }

            Items.Refresh();

            UpdateSorting();
        }

        public void RefreshFilter()
        {
            if (ItemsSource != null)
            {
                var collectionView = CollectionViewSource.GetDefaultView(ItemsSource);

                if (collectionView != null)
                {
                    collectionView.Filter = FilterItemCallback != null ? FilterItemCallback.Invoke : (Predicate<object>)null;
                    collectionView.Refresh();
                }
            }
        }

        /// <summary>
        /// The typed-ahead prefix and the time of the last key, which OnPreviewKeyDown uses to
        /// decide whether a key extends the prefix. DateTime.MinValue means no search is in
        /// progress.
        /// </summary>
        private string LastSearchString = string.Empty;
        private DateTime LastSearchTimeStamp = DateTime.MinValue;

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);

            // For letter and digit keys the virtual key code equals the uppercase character.
            // Matching below ignores case. Only these keys (D0 to D9 and A to Z follow each other
            // in Key) start a search, and only without Ctrl or Alt, which make them shortcuts.
            var searchChar = (char) KeyInterop.VirtualKeyFromKey(e.Key);

            if (e.Key >= Key.D0 && e.Key <= Key.Z && (Keyboard.Modifiers & (ModifierKeys.Control | ModifierKeys.Alt)) == 0)
            {
                // offset 1 makes a fresh search start after the current row, so pressing the same
                // letter again moves on to the next match. Extending a prefix within 250 ms sets
                // offset 0, so the current row can still match. For example, "A" selects "Apple",
                // then "p" typed soon after keeps "Apple" for "Ap".
                int offset = 1;

                if (LastSearchTimeStamp > DateTime.MinValue)
                {
                    if ((DateTime.Now - LastSearchTimeStamp).TotalMilliseconds < 250)
                    {
                        LastSearchTimeStamp = DateTime.Now;
                        LastSearchString += searchChar.ToString();
                        offset = 0;
                    }
                    else
                    {
                        LastSearchTimeStamp = DateTime.MinValue;
                        LastSearchString = string.Empty;
                    }
                }

                if (LastSearchTimeStamp == DateTime.MinValue)
                {
                    LastSearchTimeStamp = DateTime.Now;
                    LastSearchString = searchChar.ToString();
                }

                object foundItem = null;

                var searchString = string.Empty;

                // Each longer prefix is searched from the same start row, and foundItem changes
                // only on a match. With "abz" and no row starting with "abz", the row found for
                // "ab" stays selected. The search stops at the last row and does not wrap, and
                // Math.Max turns -1 (no selection) into row 0.
                foreach (var s in LastSearchString)
                {
                    searchString += s.ToString();

                    for (int i = Math.Max(SelectedIndex + offset, 0); i < Items.Count; i++)
                    {
                        var item = Items[i];

                        if (item != null && item.ToString()?.StartsWith(searchString, StringComparison.InvariantCultureIgnoreCase) == true)
                        {
                            foundItem = item;
                            break;
                        }
                    }
                }

                if (foundItem != null)
                {
                    SelectedItem = foundItem;
                    ScrollIntoView(foundItem);
                }
            }
        }

        /// <summary>
        /// Only the first selected item is tested.
        /// </summary>
        public bool IsSelectedItemFileObject => (SelectedItems != null && SelectedItems.Count > 0 && SelectedItems[0] is FileObject);

        public FileObjectCollection SelectedItemsClean
        {
            get
            {
                var clean = new FileObjectCollection();

                if (IsSelectedItemFileObject)
                {
                    foreach (FileObject fileObject in SelectedItems)
                    {
                        // Root and sub-root entries are left out of the returned collection. With
                        // no FileObject selected, the result is an empty collection.
                        if (!fileObject.IsSubRoot && !fileObject.IsRoot)
                        {
                            clean.Add(fileObject);
                        }
                    }
                }

                return clean;
            }
        }
    }
}
