/*
 * Holds the current filter state as FilterGroups plus keywords and sort settings, and converts it
 * to and from a search Expression. Expression() emits one Term per group that has a selection.
 * FromExpression and SetExpression rebuild groups from terms, with every listed value selected,
 * and merge them in. IsItemInfoOn combines groups with AND, so an item passes only if every group
 * accepts it. Merge adds unknown groups as clones and ORs selection into groups that already
 * exist.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using RENVINIX.Atlas.Api.Search;

namespace RENVINIX.Atlas.Api.Filter
{
    public class FilterConfiguration : IEnumerable<FilterGroup>
    {
        #region Constructors
        public FilterConfiguration(IEnumerable<FilterGroup> groups, string keywords, string sortField, ListSortDirection sortDirection)
        {
            // A null sequence becomes an empty list. ToList gives this configuration its own list,
            // so adding groups later does not change the caller's collection, but the FilterGroup
            // objects themselves are shared.
            Groups = groups?.ToList() ?? new List<FilterGroup>();
            Keywords = keywords;
            SortField = sortField;
            SortDirection = sortDirection;
        }

        /// <summary>
        /// Starts with no groups and the expression's keywords and sort settings, then fills the
        /// groups from the expression's terms through SetExpression.
        /// </summary>
        public FilterConfiguration(Expression expression):this((IEnumerable<FilterGroup>) null, expression.Keywords, expression.SortField, expression.SortDirection)
        {
            SetExpression(expression);
        }
        #endregion

        #region Properties
        /// <summary>
        /// Returns null when no group has that exact name. If names repeat, the first group wins.
        /// </summary>
        public FilterGroup this[string name] => Groups.FirstOrDefault(i => i.Name == name);

        public IList<FilterGroup> Groups { get; set; }

        /// <summary>
        /// All() is true on an empty list, so a configuration with no groups is both empty and
        /// full, while IsLoaded is false.
        /// </summary>
        public bool IsEmpty => Groups.All(g => g.IsEmpty);

        public bool IsFull => Groups.All(g => g.IsFull);

        public bool IsLoaded => Groups.Any(g => g.IsLoaded);

        public string Keywords { get; set; }
        
        public ListSortDirection SortDirection { get; set; }

        public string SortField { get; set; }

        public virtual IEnumerable<FilterGroup> UsedGroups => Groups.Where(g => !g.IsEmpty);
        #endregion

        #region IEnumerable
        IEnumerator IEnumerable.GetEnumerator()
        {
            return Groups.GetEnumerator();
        }

        public IEnumerator<FilterGroup> GetEnumerator()
        {
            return Groups.GetEnumerator();
        }
        #endregion

        #region Methods
        /// <summary>
        /// Unselects every item but keeps all groups, items, keywords and sort settings, so IsEmpty
        /// becomes true afterwards.
        /// </summary>
        public void Clean()
        {
            foreach (var group in Groups)
            {
                group.Empty();
            }
        }

        public Expression Expression()
        {
            // Groups with nothing selected are skipped, and each Term lists only the selected item
            // names. For example, Color with Red selected and Blue not gives Term("Color",
            // ["Red"]). Blank values appear as the unspecified placeholder name.
            return new Expression(UsedGroups
                                      .Select(gr => new {gr, qf = gr.QueryFilters()})
                                      .Select(a => new Term(a.gr.Name, a.qf.Select(i => i.Name)))
                                      .ToList()
                                      ) {Keywords = Keywords, SortDirection = SortDirection, SortField = SortField};
        }

        /// <summary>
        /// Items are added through Items.Add, which bypasses FilterGroup's constructor, so no
        /// dedup, sorting or MaxFilterItems cap is applied. Repeated group names in Terms produce
        /// separate groups.
        /// </summary>
        public static FilterConfiguration FromExpression(Expression expression)
        {
            var temp = new FilterConfiguration(null, expression.Keywords, expression.SortField, expression.SortDirection);

            foreach (var term in expression.Terms)
            {
                var group = new FilterGroup(term.GroupName);
                foreach (var value in term.Values)
                {
                    var item = new FilterItem(value, term.GroupName) {Selected = true};
                    group.Items.Add(item);
                }
                
                temp.Groups.Add(group);
            }

            return temp;
        }

        public bool IsItemInfoOn(ItemInfo item)
        {
            // For example, Color with Red selected and an empty Size group: an item with Color=Red
            // passes, because a group with no selection accepts every item.
            return Groups.All(g => g.IsItemInfoOn(item));
        }

        public virtual void Merge(FilterConfiguration filterConfiguration)
        {
            Merge(filterConfiguration.Groups);
        }

        /// <summary>
        /// Groups are matched by exact name. A missing group is added as a clone, so later changes
        /// here do not touch the source group.
        /// </summary>
        public virtual void Merge(IEnumerable<FilterGroup> groups)
        {
            foreach (var group in groups)
            {
                var instance = this[group.Name];
                if (instance == null)
                {
                    instance = group.Clone();
                    Groups.Add(instance);
                }
                else
                {
                    foreach (var item in group.Items)
                    {
                        var candidate = instance[item.Name];
                        if (candidate == null)
                        {
                            // A new item starts unselected, so the OR below gives it exactly the
                            // incoming selection.
                            candidate = new FilterItem(item.Name, group.Name);
                            instance.Items.Add(candidate);
                        }
                        // Selection can only be switched on here: an item already selected stays
                        // selected even if the incoming one is not.
                        candidate.Selected |= item.Selected;
                    }
                }
            }
        }

        /// <summary>
        /// Existing selections are kept, because Merge only adds groups, items and selections, and
        /// Keywords keep their current value.
        /// </summary>
        public void SetExpression(Expression expression)
        {
            var other = FromExpression(expression);
            SortDirection = expression.SortDirection;
            SortField = expression.SortField;
            Merge(other);
        }
        #endregion
    }
}
