/*
 * Filters scorable items by a text, using selectors that pull from each item the strings to
 * search, and returns a list.
 */
using System;
using System.Collections.Generic;

namespace RENVINIX.Atlas.Api.Search
{
    public interface IEntityFilterService<T>
        where T : IFilterable
    {
        List<T> FilterBySearchCriteria(string filterText, IEnumerable<T> items, params Func<T, string>[] entityProperties);
    }
}
