namespace RENVINIX.Atlas.Api.Data.Filter
{
    /// <summary>
    /// Constants associated with the <see cref="IGroupedFilters"/> type.
    /// </summary>
    public static class GroupedFiltersConstants
    {
        /// <summary>
        /// The globalFiltersId.  This is the groupId of the GlobalFilters filter group.
        /// </summary>
        public static readonly string GlobalFiltersId = string.Empty;
    }
}
