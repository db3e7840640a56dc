/*
 * Tests how Filter decides a match from its name pattern, size bucket, modification date and file
 * category, as well as its HasData, Equals and highlighting. It also tests FilterList, a capped
 * history that keeps the newest entry first. Every test runs against the static AppConfig in the
 * shared serial collection, and Dispose hands the next test fresh default Settings.
 */
using MelsaRa.DiskStat.LibEngine.Configuration;
using MelsaRa.DiskStat.LibEngine.DataStructures;

using System;
using System.Linq;

using Xunit;

namespace MelsaRa.DiskStat.Tests;

// FilterList reads its cap from AppConfig, which is static.
[Collection(AppConfigCollection.Name)]
public class FilterTests : IDisposable
{
    /// <summary>
    /// Binary megabyte of 1,048,576 bytes, so 2 * MB falls inside Medium and 100 * MB exceeds its
    /// 64 MiB top bound.
    /// </summary>
    private const long MB = 1024 * 1024;

    /// <summary>
    /// xUnit builds a new instance for each test and disposes it afterwards, so settings changed by
    /// a test never leak into the next one.
    /// </summary>
    public void Dispose() => AppConfig.Settings = new Settings();

    [Fact]
    public void IsMatching_NeedsEveryCriterionThatIsSet()
    {
        var documents = new FileCategory(FileCategory.CategoryType.Document) { Extensions = new() { "pdf" } };
        // All four criteria are set, and IsMatching must accept each of them for the file to
        // match.
        var filter = new Filter { Pattern = "report", Size = FilterSizeEnum.Medium, DateModified = FilterDateModifiedEnum.ThisYear, FileCategory = documents };
        var today = DateTime.Today;

        // ".PDF" is still accepted against the category extension "pdf", and "report" is found
        // inside "Annual Report" despite the capital letter.
        Assert.True(filter.IsMatching(@"C:\Docs\Annual Report.pdf", "Annual Report.pdf", ".PDF", true, 2 * MB, today));
        // Each of the next four cases fails exactly one criterion: the name lacks the pattern, 100
        // MB is above Medium, a date one year back is not this year, and .docx is not a Document
        // extension.
        Assert.False(filter.IsMatching(@"C:\Docs\Invoice.pdf", "Invoice.pdf", ".pdf", true, 2 * MB, today));
        Assert.False(filter.IsMatching(@"C:\Docs\Report.pdf", "Report.pdf", ".pdf", true, 100 * MB, today));
        Assert.False(filter.IsMatching(@"C:\Docs\Report.pdf", "Report.pdf", ".pdf", true, 2 * MB, today.AddYears(-1)));
        Assert.False(filter.IsMatching(@"C:\Docs\Report.docx", "Report.docx", ".docx", true, 2 * MB, today));
        // A filter with only a scope has no criterion and matches nothing.
        Assert.False(new Filter { Scope = FilterScopeEnum.AllSubFolders }.IsMatching(@"C:\a.txt", "a.txt", ".txt", true, 1, today));
    }

    /// <summary>
    /// "Scan.pdf.txt" fails "*.pdf", so a wildcard pattern has to cover the whole name and is not
    /// matched as a substring.
    /// </summary>
    [Theory]
    [InlineData("*.pdf", "Scan.PDF", true)]
    [InlineData("*.pdf", "Scan.pdf.txt", false)]
    public void IsPatternMatching_ContainsOrWildcardIgnoringCase(string pattern, string name, bool expected)
        => Assert.Equal(expected, new Filter { Pattern = pattern }.IsPatternMatching(name));

    /// <summary>
    /// The buckets are inclusive and share their edges. Empty accepts 1 but not 2, Tiny excludes 0
    /// but includes 32768, which Small also accepts, Medium runs from 1 MiB to 64 MiB, and XXLarge
    /// starts above 2147483647.
    /// </summary>
    [Theory]
    [InlineData(FilterSizeEnum.None, long.MaxValue, true)]
    [InlineData(FilterSizeEnum.Empty, 1, true)]
    [InlineData(FilterSizeEnum.Empty, 2, false)]
    [InlineData(FilterSizeEnum.Tiny, 0, false)]
    [InlineData(FilterSizeEnum.Tiny, 32768, true)]
    [InlineData(FilterSizeEnum.Small, 32768, true)]
    [InlineData(FilterSizeEnum.Medium, 1048575, false)]
    [InlineData(FilterSizeEnum.Medium, 1048576, true)]
    [InlineData(FilterSizeEnum.Medium, 67108864, true)]
    [InlineData(FilterSizeEnum.Medium, 67108865, false)]
    [InlineData(FilterSizeEnum.XXLarge, 2147483647, false)]
    [InlineData(FilterSizeEnum.XXLarge, long.MaxValue, true)]
    public void IsSizeInRange_InclusiveBoundsInBinaryUnits(FilterSizeEnum size, long bytes, bool expected)
        => Assert.Equal(expected, new Filter { Size = size }.IsSizeInRange(bytes));

    /// <summary>
    /// The bounds are computed from the current date when the data is built. LastMonth and LastYear
    /// run from the first day of the previous period up to, but not including, the first day of the
    /// current one. LastWeek accepts 14 days back and rejects 6.
    /// </summary>
    public static TheoryData<FilterDateModifiedEnum, DateTime, bool> DateBounds()
    {
        var today = DateTime.Today;
        var firstOfMonth = new DateTime(today.Year, today.Month, 1);
        var firstOfYear = new DateTime(today.Year, 1, 1);
        return new()
        {
            { FilterDateModifiedEnum.None, DateTime.MinValue, true },
            { FilterDateModifiedEnum.Today, today.AddHours(-9), false },
            { FilterDateModifiedEnum.Yesterday, today.AddHours(-12), true },
            { FilterDateModifiedEnum.Yesterday, today.AddHours(-36), false },
            { FilterDateModifiedEnum.LastMonth, firstOfMonth.AddHours(-12), true },
            { FilterDateModifiedEnum.LastYear, firstOfYear.AddHours(-12), true },
            { FilterDateModifiedEnum.ThisMonth, firstOfMonth, true },
            { FilterDateModifiedEnum.ThisMonth, firstOfMonth.AddSeconds(-1), false },
            { FilterDateModifiedEnum.LastMonth, firstOfMonth.AddMonths(-1), true },
            { FilterDateModifiedEnum.LastMonth, firstOfMonth.AddMonths(-1).AddSeconds(-1), false },
            { FilterDateModifiedEnum.LastMonth, firstOfMonth, false },
            { FilterDateModifiedEnum.LastYear, firstOfYear.AddYears(-1), true },
            { FilterDateModifiedEnum.LastYear, firstOfYear.AddYears(-1).AddSeconds(-1), false },
            { FilterDateModifiedEnum.LastYear, firstOfYear, false },
            { FilterDateModifiedEnum.LastWeek, today.AddDays(-14), true },
            { FilterDateModifiedEnum.LastWeek, today.AddDays(-6), false },
        };
    }

    [Theory]
    [MemberData(nameof(DateBounds))]
    public void IsDateModifiedInRange_InclusiveBounds(FilterDateModifiedEnum range, DateTime modified, bool expected)
        => Assert.Equal(expected, new Filter { DateModified = range }.IsDateModifiedInRange(modified));

    /// <summary>
    /// Scope alone does not count as data, as the scope-only filter above shows, yet Equals
    /// compares it. An empty FileCategory still counts as data.
    /// </summary>
    [Fact]
    public void HasDataAndEquals_ScopeCountsOnlyForEquality()
    {
        var filter = new Filter { Pattern = "x", Scope = FilterScopeEnum.CurrentFolder };

        Assert.True(new Filter { Size = FilterSizeEnum.Tiny }.HasData);
        Assert.True(new Filter { DateModified = FilterDateModifiedEnum.Today }.HasData);
        Assert.True(new Filter { FileCategory = new FileCategory() }.HasData);
        Assert.True(filter.Equals(new Filter { Pattern = "x", Scope = FilterScopeEnum.CurrentFolder }));
        Assert.False(filter.Equals(new Filter { Pattern = "x", Scope = FilterScopeEnum.AllSubFolders }));
        Assert.False(filter.Equals(new Filter { Pattern = "x", Scope = FilterScopeEnum.CurrentFolder, Size = FilterSizeEnum.Tiny }));
    }

    /// <summary>
    /// Matching ignores case, the matched text keeps its original case, adjacent matches are
    /// wrapped separately, and an empty pattern leaves the text unchanged.
    /// </summary>
    [Theory]
    [InlineData("ab", "xABy", "x<hl>AB</hl>y")]
    [InlineData("ab", "abab", "<hl>ab</hl><hl>ab</hl>")]
    [InlineData("", "abab", "abab")]
    public void HighlightTextWithPattern_WrapsEveryMatchKeepingCase(string pattern, string text, string expected)
        => Assert.Equal(expected, new Filter { Pattern = pattern }.HighlightTextWithPattern(text));

    [Fact]
    public void FilterList_NewestFirstRepeatsMoveToFrontDeleteAndPurge()
    {
        AppConfig.Settings = new Settings();
        // The cap of 2 is set before the list is created.
        AppConfig.UserSettings.MaxFiltersCount = 2;
        var list = new FilterList();

        list.AddFilter(new Filter { Pattern = "a" });
        list.AddFilter(new Filter { Pattern = "b" });
        var storedA = list[1];
        list.AddFilter(new Filter { Pattern = "a" });
        // Re-adding an equal filter moves the stored instance to the front and discards the new
        // one.
        Assert.Same(storedA, list[0]);
        Assert.Equal(new[] { "a", "b" }, list.Select(p => p.Pattern));

        // A third distinct filter exceeds the cap, so the oldest entry, "b", is dropped.
        list.AddFilter(new Filter { Pattern = "c" });
        Assert.Equal(new[] { "c", "a" }, list.Select(p => p.Pattern));

        // A new instance equal to "a" removes the stored one, so deletion compares by equality and
        // not by reference.
        list.DeleteFilter(new Filter { Pattern = "a" });
        Assert.Equal(new[] { "c" }, list.Select(p => p.Pattern));
    }
}
