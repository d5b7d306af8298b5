namespace EvbeDex.ActiveSync
{
    /// <summary>
    /// ActiveSync FilterType: how far back in time a device syncs items (the protocol's values).
    /// </summary>
    public enum FilterType
    {
        All = 0,
        LastDay = 1,
        ThreeDays = 2,
        OneWeek = 3,
        TwoWeeks = 4,
        OneMonth = 5,
        ThreeMonths = 6,
        SixMonths = 7
    }
}
