/*
 * Orders property grid items by a category rank taken from a name-to-index dictionary, and places
 * non-category items before categories.
 */
using ActiproSoftware.Windows.Controls.Grids.PropertyData;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.AtlasPropertyGrid;
using System.Collections.Generic;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.UserControls.PropertyGrid
{
    /// <summary>
    /// A <see cref="DataModelSortComparer"/> for laying out categories.
    /// </summary>
    public class OrderedCategorySortComparer : DataModelSortComparer, ISortComparer
    {
        private readonly Dictionary<string, int> orderedCategories;

        public OrderedCategorySortComparer(Dictionary<string, int> orderedCategories)
        {
            this.orderedCategories = orderedCategories;
        }

        public override int Compare(IDataModel x, IDataModel y)
        {
            // Two non-category items compare equal, and a non-category item sorts before any
            // category.
            if (x is not ICategoryModel xCategory)
            {
                return (y is ICategoryModel) ? -1 : 0;
            }
            if (y is not ICategoryModel yCategory)
            {
                return 1;
            }
            // Unknown names are appended with the next index into the caller's dictionary: with
            // {General:0}, an unseen Layout gets 1 and follows General from then on.
            if (!orderedCategories.TryGetValue(xCategory.Name, out var xOrder))
            {
                orderedCategories.Add(xCategory.Name, xOrder = orderedCategories.Count);
            }
            if (!orderedCategories.TryGetValue(yCategory.Name, out var yOrder))
            {
                orderedCategories.Add(yCategory.Name, yOrder = orderedCategories.Count);
            }
            return xOrder.CompareTo(yOrder);
        }
    }
}
