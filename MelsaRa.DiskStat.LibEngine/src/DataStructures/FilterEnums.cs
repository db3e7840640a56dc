namespace MelsaRa.DiskStat.LibEngine.DataStructures
{
    // The values of the date and size enums double as indexes into the filter option combos,
    // so their order follows the combo items.

    public enum FilterScopeEnum
    {
        CurrentFolder,
        AllSubFolders,
    }

    public enum FilterDateModifiedEnum
    {
        None,
        Today,
        Yesterday,
        ThisWeek,
        LastWeek,
        ThisMonth,
        LastMonth,
        ThisYear,
        LastYear,
    }

    public enum FilterSizeEnum
    {
        None,
        Empty,
        Tiny,
        Small,
        Medium,
        Large,
        XLarge,
        XXLarge,
    }
}
