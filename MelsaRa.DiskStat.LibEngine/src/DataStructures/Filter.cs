/*
 * Describes one search filter (name pattern, modification date range, size range and category) and
 * tests a file or folder against it. IsMatching requires all four criteria to hold. Private
 * properties turn the date and size enums into inclusive lower and upper bounds, where null means
 * no limit. HasData decides whether a filter is active at all. Equality compares the five
 * settings, which FilterList uses to find duplicates, and HighlightTextWithPattern marks
 * occurrences of the pattern in display text.
 */
using MelsaRa.Shared.Lib.Base.Support;

using System;

namespace MelsaRa.DiskStat.LibEngine.DataStructures
{
    [Serializable]
    public class Filter
    {
        public string Pattern { get; set; } = String.Empty;
        public FilterScopeEnum Scope { get; set; }
        public FilterDateModifiedEnum DateModified { get; set; }
        public FilterSizeEnum Size { get; set; }
        public FileCategory FileCategory { get; set; }

        /// <summary>
        /// Binary units: MB is 1,048,576 and GB is 1,073,741,824 bytes. Using long keeps 2 * GB,
        /// which is above Int32.MaxValue, from overflowing.
        /// </summary>
        private const long KB = 1024;
        private const long MB = KB * KB;
        private const long GB = KB * MB;

        #region filter values

        /// <summary>
        /// An inactive filter matches nothing rather than everything. The tests short-circuit in
        /// order, so the category test runs only when pattern, size and date all pass.
        /// </summary>
        public bool IsMatching(string fullname, string name, string extension, bool isFile, long size, DateTime dateModified)
        {
            if (!HasData)
            {
                return false;
            }

            return IsPatternMatching(name) &&
                   IsSizeInRange(size) &&
                   IsDateModifiedInRange(dateModified) &&
                   IsCategoryMatching(fullname, extension, isFile);
        }

        /// <summary>
        /// An empty pattern accepts every name; the matching itself is delegated to the
        /// IsMatchOrContains extension.
        /// </summary>
        public bool IsPatternMatching(string name)
        {
            return String.IsNullOrEmpty(Pattern) || name.IsMatchOrContains(Pattern);
        }

        public bool IsDateModifiedInRange(DateTime dateTime)
        {
            // Bounds are inclusive. Example: the Today filter keeps anything modified since
            // midnight at the start of today.
            if (DateModifiedFrom != null && dateTime < DateModifiedFrom) return false;
            if (DateModifiedTo != null && dateTime > DateModifiedTo) return false;

            return true;
        }

        /// <summary>
        /// Both bounds are inclusive, and a bound of 0 is treated as no bound. Example: Empty gives
        /// 0 to 1, so the lower test is skipped and sizes 0 and 1 pass while 2 fails. Tiny ends at
        /// 32,768 and Small starts there, so a 32,768-byte file passes both.
        /// </summary>
        public bool IsSizeInRange(long size)
        {
            if (SizeInBytesFrom != null && size < SizeInBytesFrom && SizeInBytesFrom != 0) return false;
            if (SizeInBytesTo != null && size > SizeInBytesTo && SizeInBytesTo != 0) return false;

            return true;
        }

        /// <summary>
        /// A null FileCategory means no category limit. Otherwise the same three criteria as
        /// category lookup apply, and any one of them is enough.
        /// </summary>
        public bool IsCategoryMatching(string fullname, string extension, bool isFile)
        {
            if (FileCategory == null) return true; // filter is not set
            if (FileCategory.IsPathMatching(fullname) ||
                (isFile && FileCategory.IsFileMatching(fullname)) ||
                FileCategory.IsFileExtensionMatching(extension)) return true;
            return false;
        }
        #endregion
        #region filter properties
        /// <summary>
        /// Lower bound counted back from midnight today: Today starts there, Yesterday goes back one
        /// day, ThisWeek seven, LastWeek fourteen; the month and year ranges start on their first
        /// day.
        /// </summary>
        private DateTime? DateModifiedFrom
        {
            get
            {
                DateTime today = DateTime.Today;
                switch (this.DateModified)
                {
                    case FilterDateModifiedEnum.Today: return today;

                    case FilterDateModifiedEnum.Yesterday: return today.AddDays(-1);

                    // ThisWeek is the last seven days plus today, not a calendar week.
                    case FilterDateModifiedEnum.ThisWeek: return today.AddDays(-7);

                    // LastWeek runs from fourteen days back to seven days back and meets ThisWeek
                    // at its start; that shared midnight falls in both ranges.
                    case FilterDateModifiedEnum.LastWeek: return today.AddDays(-14);

                    case FilterDateModifiedEnum.ThisMonth: return new DateTime(today.Year, today.Month, 1);

                    // AddMonths(-1) also rolls the year back, so in January this is the first of
                    // December of the previous year.
                    case FilterDateModifiedEnum.LastMonth: today = today.AddMonths(-1);
                        return new DateTime(today.Year, today.Month, 1);

                    case FilterDateModifiedEnum.ThisYear: return new DateTime(today.Year, 1, 1);

                    case FilterDateModifiedEnum.LastYear: today = today.AddYears(-1);
                        return new DateTime(today.Year, 1, 1);

                    default: return null;
                }
            }
        }

        /// <summary>
        /// Upper bound; the "This" ranges have none, so they also accept timestamps later than now.
        /// Yesterday, LastMonth and LastYear end one tick before the day that follows them.
        /// </summary>
        private DateTime? DateModifiedTo
        {
            get
            {
                DateTime today = DateTime.Today;
                switch (this.DateModified)
                {
                    case FilterDateModifiedEnum.Today:
                    case FilterDateModifiedEnum.ThisWeek:
                    case FilterDateModifiedEnum.ThisMonth:
                    case FilterDateModifiedEnum.ThisYear: return null;

                    case FilterDateModifiedEnum.Yesterday: return today.AddTicks(-1);

                    case FilterDateModifiedEnum.LastWeek: return today.AddDays(-7);

                    case FilterDateModifiedEnum.LastMonth:
                        // The first of this month minus one tick is the end of the last day of the
                        // previous month.
                        today = new DateTime(today.Year, today.Month, 1);
                        today = today.AddTicks(-1);
                        return today;

                    case FilterDateModifiedEnum.LastYear: today = today.AddYears(-1);
                        // One year back, then 31 December plus one day minus one tick gives the
                        // last instant of that year.
                        return new DateTime(today.Year, 12, 31).AddDays(1).AddTicks(-1);

                    default: return null;
                }
            }
        }

        private long? SizeInBytesFrom
        {
            get
            {
                switch (this.Size)
                {
                    case FilterSizeEnum.Empty: return 0;
                    case FilterSizeEnum.Tiny: return 1;
                    case FilterSizeEnum.Small: return 32 * KB;
                    case FilterSizeEnum.Medium: return 1 * MB;
                    case FilterSizeEnum.Large: return 64 * MB;
                    case FilterSizeEnum.XLarge: return 256 * MB;
                    case FilterSizeEnum.XXLarge: return 2 * GB;

                    default: return null;
                }
            }
        }

        private long? SizeInBytesTo
        {
            get
            {
                switch (this.Size)
                {
                    case FilterSizeEnum.Empty: return 1;
                    case FilterSizeEnum.Tiny: return 32 * KB;
                    case FilterSizeEnum.Small: return 1 * MB;
                    case FilterSizeEnum.Medium: return 64 * MB;
                    case FilterSizeEnum.Large: return 256 * MB;
                    case FilterSizeEnum.XLarge: return 2 * GB;
                    // XXLarge has no upper bound, so anything from 2 GB up passes.
                    case FilterSizeEnum.XXLarge: return null;

                    default: return null;
                }
            }
        }

        public bool HasData
        {
            get
            {
                // True when at least one criterion is set; Scope alone does not make a filter
                // active.
                return !String.IsNullOrEmpty(this.Pattern) || this.DateModified != FilterDateModifiedEnum.None || this.Size != FilterSizeEnum.None || this.FileCategory != null;
            }
        }
        /// <summary>
        /// Only AllSubFolders enables descending. The matching in this class never reads Scope.
        /// </summary>
        public bool CheckSubFolders
        {
            get
            {
                return (this.Scope == FilterScopeEnum.AllSubFolders);
            }
        }
        #endregion
        /// <summary>
        /// Shallow copy: the clone shares the same FileCategory instance.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }

        public override string ToString()
        {
            return base.ToString();
        }

        /// <summary>
        /// FileCategory is compared by reference, since FileCategory does not override equality.
        /// Two filters whose categories are equal but created separately therefore count as
        /// different.
        /// </summary>
        public override bool Equals(object? obj)
        {
            if (obj == null)
            {
                return false;
            }

            Filter? rhs = obj as Filter;

            return this.Pattern == rhs?.Pattern &&
                   this.Scope == rhs.Scope &&
                   this.DateModified == rhs.DateModified &&
                   this.Size == rhs.Size &&
                   this.FileCategory == rhs.FileCategory;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Wraps each case-insensitive occurrence of Pattern in &lt;hl&gt; and &lt;/hl&gt; and
        /// keeps the text's own casing. Scanning resumes after each match, so occurrences never
        /// overlap. Example: text "Photo photos" with pattern "photo" gives
        /// "&lt;hl&gt;Photo&lt;/hl&gt; &lt;hl&gt;photo&lt;/hl&gt;s".
        /// </summary>
        public string HighlightTextWithPattern(string text)
        {
            if (String.IsNullOrEmpty(this.Pattern))
            {
                return text;
            }

            string originalText;
            string pattern = this.Pattern;

            originalText = text;

            if (String.IsNullOrEmpty(text) || String.IsNullOrEmpty(pattern))
            {
                return text;
            }

            text = "";
            string remainingText = originalText;

            int index;
            // The search follows the current culture's case rules.
            while (remainingText != null && (index = remainingText.IndexOf(pattern, StringComparison.CurrentCultureIgnoreCase)) != -1)
            {
                text += remainingText.Substring(0, index);     // copy till found
                text += "<hl>";                          // add <hl> string
                text += remainingText.Substring(index, pattern.Length);
                text += "</hl>";
                remainingText = remainingText.Substring(index + pattern.Length);
            }
            text += remainingText;
            return text;
        }
    }
}
