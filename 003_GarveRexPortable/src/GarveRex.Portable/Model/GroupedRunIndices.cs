namespace GarveRex.Portable.Model
{
    /// <summary>
    /// The group indices that RunKeyGroup.GroupedRunIndex returns for the last days; it has no index for
    /// ThisWeek and InTheLastSevenDays, so they get values it never returns.
    /// </summary>
    public enum GroupedRunIndices
    {
        ThisWeek = -2,
        InTheLastSevenDays = -1,
        Today = 0,
        Yesterday = 1,
        InTheLastSevenDaysTwoDaysAgo = 2,
        InTheLastSevenDaysThreeDaysAgo = 3,
        InTheLastSevenDaysFourDaysAgo = 4,
        InTheLastSevenDaysFiveDaysAgo = 5,
        InTheLastSevenDaysSixDaysAgo = 6,
    }
}
