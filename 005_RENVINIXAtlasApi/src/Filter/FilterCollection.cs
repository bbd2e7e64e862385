/*
 * Wraps a sequence of ItemInfo records and derives filter groups and filtered copies from it.
 * Groups() gathers the distinct key/value attributes of all items and turns each key into a
 * FilterGroup whose FilterItems are that key's values. Configuration() wraps those groups with no
 * keywords, no sort field and ascending order. Filter keeps the items that pass
 * FilterConfiguration.IsItemInfoOn.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace RENVINIX.Atlas.Api.Filter
{
    public class FilterCollection : IEnumerable<ItemInfo>
    {
        public FilterCollection()
        {
            Items = new List<ItemInfo>();
        }

        /// <summary>
        /// The empty list from this() is replaced by the given sequence, which is stored as is and
        /// not copied.
        /// </summary>
        public FilterCollection(IEnumerable<ItemInfo> items): this()
        {
            Items = items;
        }
        
        IEnumerator IEnumerable.GetEnumerator()
        {
            return Items.GetEnumerator();
        }

        public IEnumerator<ItemInfo> GetEnumerator()
        {
            return Items.GetEnumerator();
        }

        public IEnumerable<ItemInfo> Items { get; }
        
        public FilterConfiguration Configuration()
        {
            return new FilterConfiguration(Groups(), null, null, ListSortDirection.Ascending);
        }

        public FilterCollection Filter(FilterConfiguration configuration)
        {
            // ToList materialises the result, so the returned collection does not re-run the
            // predicate each time it is enumerated.
            return new FilterCollection(Items.Where(configuration.IsItemInfoOn).ToList());
        }
        
        public List<FilterGroup> Groups()
        {
            // Distinct relies on ItemInfoAttribute's key-and-value equality. For example,
            // attributes (Color,Red), (Color,Red) and (Size,L) give groups Color:[Red] and
            // Size:[L], and FilterGroup's constructor then sorts and caps each group's values.
            return Items.SelectMany(i => i.Attributes)
                        .Distinct()
                        .ToArray()
                        .GroupBy(a => a.Key)
                        .Select(g => new FilterGroup(g.Key, g.Select(a => a.Value).Select(v => new FilterItem(v,g.Key)).ToArray()))
                        .ToList();
        }
    }
}
