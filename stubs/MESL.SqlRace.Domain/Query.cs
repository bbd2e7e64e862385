// Working replacement for the session-data library: session queries and their filters.
namespace MESL.SqlRace.Domain.Query
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using MESL.SqlRace.Domain;

    public enum MatchingRule
    {
        Exact,
        ExactMatch = Exact,
        LiteralMatch,
        EqualTo,
        NotEqual,
        PartialWord
    }

    public enum CombineType
    {
        All,
        And = All,
        Any,
        Or = Any
    }

    [Flags]
    public enum SearchOptions
    {
        None = 0,
        ApplySortFields = 1
    }

    public interface IFilter
    {
        bool IsMatch(ISessionSummary summary);
    }

    /// <summary>Compares one summary field or session item with a value.</summary>
    public class ScalarFilter : IFilter
    {
        public ScalarFilter(string field, MatchingRule matchingRule, object value, bool ignoreCase)
        {
            this.Field = field;
            this.MatchingRule = matchingRule;
            this.Value = value;
            this.IgnoreCase = ignoreCase;
        }

        public string Field { get; }

        public MatchingRule MatchingRule { get; }

        public object Value { get; }

        public bool IgnoreCase { get; }

        public bool IsMatch(ISessionSummary summary)
        {
            var actual = QueryManager.FieldValue(summary, this.Field);
            var comparison = this.IgnoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
            var actualText = Convert.ToString(actual, CultureInfo.InvariantCulture) ?? string.Empty;
            var expectedText = Convert.ToString(this.Value, CultureInfo.InvariantCulture) ?? string.Empty;
            switch (this.MatchingRule)
            {
                case MatchingRule.NotEqual:
                    return !string.Equals(actualText, expectedText, comparison);
                case MatchingRule.PartialWord:
                    return actualText.IndexOf(expectedText, comparison) >= 0;
                default:
                    return actual != null && string.Equals(actualText, expectedText, comparison);
            }
        }
    }

    /// <summary>Combines filters: all must match, or any one.</summary>
    public class CompositeFilter : IFilter
    {
        private readonly List<IFilter> filters = new List<IFilter>();

        public CompositeFilter(CombineType combineType)
        {
            this.CombineType = combineType;
        }

        public CombineType CombineType { get; }

        public void Add(IFilter filter) => this.filters.Add(filter);

        public bool IsMatch(ISessionSummary summary) =>
            this.CombineType == CombineType.All ? this.filters.All(f => f.IsMatch(summary)) : this.filters.Any(f => f.IsMatch(summary));
    }

    /// <summary>Matches sessions whose file lies in a folder (and its subfolders when asked).</summary>
    public class FolderFilter : IFilter
    {
        public FolderFilter(string folder, bool includeSubfolders)
        {
            this.Folder = Path.GetFullPath(folder);
            this.IncludeSubfolders = includeSubfolders;
        }

        public string Folder { get; }

        public bool IncludeSubfolders { get; }

        public bool IsMatch(ISessionSummary summary)
        {
            var path = summary.FileSessionPath ?? SessionStore.GetDataSource(summary.GetConnectionString());
            return path != null && FileSessionIndex.IsUnder(Path.GetFullPath(path), this.Folder, this.IncludeSubfolders);
        }
    }

    public class SortCriterion
    {
        public SortCriterion(string field, SortOrder sortOrder)
        {
            this.Field = field;
            this.SortOrder = sortOrder;
        }

        public string Field { get; }

        public SortOrder SortOrder { get; }
    }

    /// <summary>Finds the session summaries of a store that match a filter, sorted and paged.</summary>
    public class QueryManager : IDisposable
    {
        // One manager for every query: each manager stays subscribed to the session events.
        private static readonly SessionManager Manager = SessionManager.CreateSessionManager();
        private readonly string connectionString;
        private readonly List<SortCriterion> sortCriteria = new List<SortCriterion>();

        private QueryManager(string connectionString)
        {
            this.connectionString = connectionString;
        }

        public IFilter Filter { get; set; }

        public SearchOptions SearchOptions { get; set; }

        /// <summary>Opens a query on a store; a store file that does not exist throws <see cref="FileNotFoundException"/>.</summary>
        public static QueryManager CreateQueryManager(string connectionString)
        {
            var store = SessionStore.For(connectionString);
            if (store != null && !store.Exists)
            {
                throw new FileNotFoundException($"The session store '{store.FilePath}' does not exist.", store.FilePath);
            }

            return new QueryManager(connectionString);
        }

        public void AddSortCriterion(SortCriterion sortCriterion) => this.sortCriteria.Add(sortCriterion);

        public IEnumerable<SessionSummary> ExecuteQuery()
        {
            var matches = Manager.Summaries(this.connectionString).Where(s => this.Filter == null || this.Filter.IsMatch(s));
            return (this.SearchOptions.HasFlag(SearchOptions.ApplySortFields) ? Sort(matches, this.sortCriteria) : matches.OrderByDescending(s => s.TimeOfRecording)).ToList();
        }

        /// <summary>The rows from <paramref name="firstRow"/> (1-based) on, at most <paramref name="rowCount"/> of them.</summary>
        public IEnumerable<SessionSummary> ExecuteQuery(int firstRow, int rowCount)
        {
            return this.ExecuteQuery().Skip(Math.Max(0, firstRow - 1)).Take(rowCount).ToList();
        }

        public void Dispose()
        {
        }

        internal static object FieldValue(ISessionSummary summary, string field)
        {
            if (summary is SessionSummary concrete)
            {
                return concrete.GetFieldValue(field);
            }

            return field == "Identifier" ? summary.Identifier : summary.Items.FirstOrDefault(i => i.Name == field)?.Value;
        }

        internal static IEnumerable<T> Sort<T>(IEnumerable<T> summaries, IList<SortCriterion> criteria)
            where T : ISessionSummary
        {
            if (criteria == null || criteria.Count == 0)
            {
                return summaries;
            }

            IOrderedEnumerable<T> ordered = null;
            foreach (var criterion in criteria)
            {
                Func<T, object> key = s => FieldValue(s, criterion.Field);
                var comparer = Comparer<object>.Create(CompareValues);
                ordered = ordered == null
                    ? (criterion.SortOrder == SortOrder.Ascending ? summaries.OrderBy(key, comparer) : summaries.OrderByDescending(key, comparer))
                    : (criterion.SortOrder == SortOrder.Ascending ? ordered.ThenBy(key, comparer) : ordered.ThenByDescending(key, comparer));
            }

            return ordered;
        }

        private static int CompareValues(object a, object b)
        {
            if (a == null || b == null)
            {
                return a == null ? (b == null ? 0 : -1) : 1;
            }

            if (a is IComparable comparable && a.GetType() == b.GetType())
            {
                return comparable.CompareTo(b);
            }

            return string.Compare(Convert.ToString(a, CultureInfo.InvariantCulture), Convert.ToString(b, CultureInfo.InvariantCulture), StringComparison.OrdinalIgnoreCase);
        }
    }
}
