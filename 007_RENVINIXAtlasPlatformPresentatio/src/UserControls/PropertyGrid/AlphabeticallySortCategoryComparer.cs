using System;
using ActiproSoftware.Windows.Controls.Grids.PropertyData;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.AtlasPropertyGrid;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.UserControls.PropertyGrid
{
    /// <summary>
    /// Sorts the category alphabetically.
    /// </summary>
    public class AlphabeticallySortCategoryComparer : DataModelSortComparer, ISortComparer
    {
        /// <summary>
        /// Compares the specified x.
        /// </summary>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <returns>
        /// Value 
        /// Condition 
        /// Less than zero 
        ///     x is less than y. 
        /// Zero 
        ///     x equals y. 
        /// Greater than zero 
        ///     x is greater than y.
        /// </returns>
        public override int Compare(IDataModel x, IDataModel y)
        {
            // Entries that are not categories sort before categories; two non-categories compare
            // equal.
            var categoryModelX = x as ICategoryModel;
            var categoryModelY = y as ICategoryModel;
            if (categoryModelX == null)
            {
                return (categoryModelY == null) ? 0 : -1;
            }
            if (categoryModelY == null)
            {
                return 1;
            }
            // Ordinal, case-insensitive: "alpha" and "Alpha" tie, and order follows character
            // codes, not culture.
            return string.Compare(categoryModelX.DisplayName, categoryModelY.DisplayName, StringComparison.OrdinalIgnoreCase);
        }
    }
}
