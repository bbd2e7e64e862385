using System;
using ActiproSoftware.Windows.Controls.Grids.PropertyData;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.AtlasPropertyGrid;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.UserControls.PropertyGrid
{
    /// <summary>
    /// Sorts the properties alphabetically.
    /// </summary>
    public class AlphabeticallySortPropertyComparer : DataModelSortComparer, ISortComparer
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
            // Entries that are not properties sort before properties; two non-properties compare
            // equal.
            var propertyModelX = x as IPropertyModel;
            var propertyModelY = y as IPropertyModel;
            if (propertyModelX == null)
            {
                return (propertyModelY == null) ? 0 : -1;
            }
            if (propertyModelY == null)
            {
                return 1;
            }
            // Ordinal, case-insensitive: "alpha" and "Alpha" tie, and order follows character
            // codes, not culture.
            return string.Compare(propertyModelX.DisplayName, propertyModelY.DisplayName, StringComparison.OrdinalIgnoreCase);
        }
    }
}
