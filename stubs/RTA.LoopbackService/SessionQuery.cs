// Part of the loopback stand-in for the remote session service (SELNEVO.RTA.API's server side):
// working replacement. Evaluates filters and sorts and builds the metamodel.
namespace RTA.LoopbackService
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using SELNEVO.RTA.Model;
    using SELNEVO.RTA.Model.Filters;
    using SELNEVO.RTA.Model.Index;

    public static class SessionQuery
    {
        private const string DetailsPrefix = "details.";

        /// <summary>The value of a property (names as FilterCriterion gives them), or null when the session has none.</summary>
        public static object GetProperty(Session session, string property)
        {
            if (property.StartsWith(DetailsPrefix, StringComparison.Ordinal))
            {
                var name = property.Substring(DetailsPrefix.Length);
                return session.Details != null && session.Details.TryGetValue(name, out var value) ? value : null;
            }

            switch (property)
            {
                case "identity":
                    return session.Identity;
                case "identifier":
                    return session.Identifier;
                case "state":
                    return session.State;
                case "timestamp":
                    return session.Timestamp;
                case "startTimestamp":
                    return session.StartTimestamp;
                case "endTimestamp":
                    return session.EndTimestamp;
                case "type":
                    return session.Type;
                case "group":
                    return session.Group;
                case "version":
                    return session.Version;
                default:
                    throw new ArgumentException($"Unknown session property '{property}'.", nameof(property));
            }
        }

        public static bool IsMatch(Session session, FilterCriterion criterion)
        {
            switch (criterion.Kind)
            {
                case FilterCriterion.WhereKind:
                    return IsMatch(ToText(GetProperty(session, criterion.Property)), criterion.Condition);
                case FilterCriterion.MatchKind:
                    // Match stands for "no value": the property is absent or empty.
                    return string.IsNullOrEmpty(ToText(GetProperty(session, criterion.Property)));
                case FilterCriterion.AnyKind:
                    return criterion.Criteria.Any(c => IsMatch(session, c));
                case FilterCriterion.AllKind:
                    return criterion.Criteria.All(c => IsMatch(session, c));
                default:
                    throw new ArgumentException($"Unknown filter kind '{criterion.Kind}'.", nameof(criterion));
            }
        }

        public static IEnumerable<Session> Sort(IEnumerable<Session> sessions, IReadOnlyList<PropertySort> sorts)
        {
            IOrderedEnumerable<Session> ordered = null;
            foreach (var sort in sorts)
            {
                // Checks the name before sorting, so an unknown name fails the request, not the sort.
                GetProperty(new Session(), sort.Property);
                Func<Session, object> key = s => GetProperty(s, sort.Property);
                ordered = ordered == null
                              ? (sort.Descending ? sessions.OrderByDescending(key, ValueComparer.Instance) : sessions.OrderBy(key, ValueComparer.Instance))
                              : (sort.Descending ? ordered.ThenByDescending(key, ValueComparer.Instance) : ordered.ThenBy(key, ValueComparer.Instance));
            }

            return ordered ?? sessions;
        }

        /// <summary>For each session detail, the distinct values the sessions hold, in text order.</summary>
        public static SessionMetamodel BuildMetamodel(IEnumerable<Session> sessions)
        {
            var values = new SortedDictionary<string, SortedDictionary<string, object>>(StringComparer.Ordinal);
            foreach (var session in sessions)
            {
                foreach (var detail in session.Details ?? new Dictionary<string, object>())
                {
                    if (detail.Value == null)
                    {
                        continue;
                    }

                    if (!values.TryGetValue(detail.Key, out var known))
                    {
                        known = new SortedDictionary<string, object>(StringComparer.Ordinal);
                        values.Add(detail.Key, known);
                    }

                    known[ToText(detail.Value)] = detail.Value;
                }
            }

            var metamodel = new SessionMetamodel();
            foreach (var property in values)
            {
                metamodel.Details[property.Key] = new PropertyMetamodel
                {
                    Constraints = new PropertyConstraints { Values = property.Value.Values.ToList() },
                };
            }

            return metamodel;
        }

        /// <summary>A value as text, culture-invariant; null stays null.</summary>
        public static string ToText(object value)
        {
            switch (value)
            {
                case null:
                    return null;
                case string text:
                    return text;
                case DateTimeOffset timestamp:
                    return timestamp.ToString("o", CultureInfo.InvariantCulture);
                case DateTime dateTime:
                    return dateTime.ToString("o", CultureInfo.InvariantCulture);
                case TimeSpan timeSpan:
                    return timeSpan.ToString("c", CultureInfo.InvariantCulture);
                case IFormattable formattable:
                    return formattable.ToString(null, CultureInfo.InvariantCulture);
                default:
                    return value.ToString();
            }
        }

        private static bool IsMatch(string text, FilterCondition condition)
        {
            if (condition == null)
            {
                throw new ArgumentException("A 'where' filter needs a condition.", nameof(condition));
            }

            if (text == null)
            {
                return false;
            }

            switch (condition.Operator)
            {
                case FilterCondition.ContainsOperator:
                    return condition.Values.All(v => text.IndexOf(v, StringComparison.OrdinalIgnoreCase) >= 0);
                case FilterCondition.InOperator:
                    return condition.Values.Contains(text, StringComparer.Ordinal);
                default:
                    throw new ArgumentException($"Unknown filter condition '{condition.Operator}'.", nameof(condition));
            }
        }

        /// <summary>Nulls first; numbers, times and states by value; the rest as text, ignoring case.</summary>
        private sealed class ValueComparer : IComparer<object>
        {
            public static readonly ValueComparer Instance = new ValueComparer();

            public int Compare(object x, object y)
            {
                if (x == null || y == null)
                {
                    return x == null ? (y == null ? 0 : -1) : 1;
                }

                if (IsNumber(x) && IsNumber(y))
                {
                    return Convert.ToDouble(x, CultureInfo.InvariantCulture).CompareTo(Convert.ToDouble(y, CultureInfo.InvariantCulture));
                }

                if (x.GetType() == y.GetType() && x is IComparable comparable && !(x is string))
                {
                    return comparable.CompareTo(y);
                }

                return string.Compare(ToText(x), ToText(y), StringComparison.OrdinalIgnoreCase);
            }

            private static bool IsNumber(object value)
            {
                return value is byte || value is short || value is int || value is long || value is float || value is double || value is decimal
                       || value is sbyte || value is ushort || value is uint || value is ulong;
            }
        }
    }
}
