/*
 * Describes one named detail of a session summary: its value type, a converter and format for
 * showing it, a title and position, and whether it is visible, sortable and filterable by default.
 */
using System;

namespace RENVINIX.Atlas.Api.Data.Sessions
{
    public interface ISessionSummaryDetail
    {
        Func<object, object> Converter { get; }
        Type DataType { get; }
        int DisplayIndex { get; set; }
        bool FilterableByDefault { get; }
        string Format { get; }
        string Name { get; set; }
        bool SortableByDefault { get; }
        string Title { get; }
        bool VisibleByDefault { get; }
    }
}
