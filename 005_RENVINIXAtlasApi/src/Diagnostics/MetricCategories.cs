/*
 * Category name constants shared by metric definitions.
 */
namespace RENVINIX.Atlas.Api.Diagnostics
{
    internal static class MetricCategories
    {
        /// <summary>
        /// Resolves to "ATLAS_Display"; a const may refer to one declared below it.
        /// </summary>
        public const string CategoryDisplays = CategoryBase + "Display";
        public const string CategoryBase = "ATLAS_";
    }
}
