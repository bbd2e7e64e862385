/*
 * Models a named set of selectable FilterItems for one attribute key. The constructor removes
 * duplicate names using ordinal comparison, sorts with TypeAwareComparer and keeps at most
 * MaxFilterItems. IsItemInfoOn lets everything through when nothing is selected. Otherwise at
 * least one of the item's values for this key must match a selected FilterItem. QueryFilters
 * exposes the selected items for building search terms.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using RENVINIX.Atlas.Api.Search;

namespace RENVINIX.Atlas.Api.Filter
{
    public class FilterGroup : IEnumerable<FilterItem>
    {
        #region Constructor
        public FilterGroup(string name = null, IEnumerable<FilterItem> items = null)
        {
            Name = name;
            // Distinct keeps the first item of each name, before sorting. With 150 distinct
            // values, only the first 100 in sorted order are kept. A null sequence yields an empty
            // list.
            Items = ((items?.Distinct(EqualityComparer)
                     .OrderBy(s => s, FilterItemComparer)
                     .Take(MaxFilterItems)
                     .ToList()) ?? 
                     new List<FilterItem>());
        }
        #endregion

        #region Fields
        private static readonly TypeAwareComparer FilterItemComparer = new TypeAwareComparer();
        private static readonly FilterItemEqualityComparer EqualityComparer = new FilterItemEqualityComparer();
        #endregion
        #region Properties
        public FilterItem this[string name] => Items.FirstOrDefault(i => i.Name == name);

        public string DisplayName =>
            WellKnownSessionPropertyDisplayNames.GetDisplayName(Name);

        /// <summary>
        /// With no items, IsEmpty and IsFull are both true.
        /// </summary>
        public bool IsEmpty => Items.All(i => !i.Selected);

        public bool IsFull => Items.All(i => i.Selected);

        public IList<FilterItem> Items { get; set; }

        public string Name { get; set; }
        
        /// <summary>
        /// Static and settable, so a change applies to every group constructed afterwards, but not
        /// to groups that already exist.
        /// </summary>
        public static int MaxFilterItems { get; set; } = 100;

        public bool IsLoaded => Items.Any();
        #endregion

        #region IEnumerable
        IEnumerator IEnumerable.GetEnumerator()
        {
            return Items.GetEnumerator();
        }

        public IEnumerator<FilterItem> GetEnumerator()
        {
            return Items.GetEnumerator();
        }
        #endregion

        #region Methods
        /// <summary>
        /// The clone gets new FilterItem objects, so changing its selection never affects this
        /// group.
        /// </summary>
        public virtual FilterGroup Clone()
        {
            return Clone(new FilterGroup());
        }

        /// <summary>
        /// Appends to the target's existing Items rather than replacing them. The constructor's
        /// dedup and cap are not applied to these additions.
        /// </summary>
        public FilterGroup Clone(FilterGroup instance)
        {
            instance.Name = Name;
            foreach (var item in Items)
            {
                instance.Items.Add(new FilterItem(item.Name, instance.Name) {Selected = item.Selected});
            }
            return instance;
        }

        public void Empty()
        {
            foreach (var item in Items)
            {
                item.Selected = false;
            }
        }

        public void Fill()
        {
            foreach (var item in Items)
            {
                item.Selected = true;
            }
        }

        public virtual bool IsItemInfoOn(ItemInfo item)
        {
            // No selection means this group places no restriction.
            if (IsEmpty)
            {
                return true;
            }

            // Only the first FilterItem matching a value is checked. For example, with Red
            // selected, attributes (Color,Blue) and (Color,Red) give true. An item with no
            // attribute for this key gives false.
            return item.Attributes
                       .Where(a => a.Key == Name)
                       .Select(a => a.Value)
                       .Any(v => Items.FirstOrDefault(i => i.MatchWith(v))?.Selected == true);
        }

        public IEnumerable<FilterItem> QueryFilters()
        {
            // The Where branch is lazy, so it reflects selection at the moment it is enumerated.
            return IsEmpty ? new FilterItem[0] : Items.Where(i => i.Selected);
        }
        private sealed class FilterItemEqualityComparer : IEqualityComparer<FilterItem>
        {
            #region Public methods
            /// <summary>
            /// A null on either side is never equal, even when both are null. Names are compared
            /// ordinally, so case matters.
            /// </summary>
            public bool Equals(FilterItem x, FilterItem y)
            {
                if (x == null || y == null)
                {
                    return false;
                }
                return string.CompareOrdinal(x.Name, y.Name) == 0;
            }

            public int GetHashCode(FilterItem x)
            {
                if (x == null)
                {
                    throw new System.ArgumentNullException("x");
                }
                // Uses the name's ordinal string hash, which agrees with the CompareOrdinal test
                // in Equals.
                return x.Name.GetHashCode();
            }
            #endregion
        }
        #endregion
    }
}
