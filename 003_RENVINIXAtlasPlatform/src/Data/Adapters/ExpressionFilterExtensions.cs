/*
 * Translates a search Expression into the domain query library's sort and filter types. Sorting
 * maps the field name and direction. Filtering ANDs together one OR-group per term, matching each
 * term value exactly, and optionally ANDs in an Identifier filter built from the keywords. Field
 * names pass through GetItemName, which strips square brackets and renames a few API names to
 * their query column names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RENVINIX.Atlas.Api.Search;

namespace RENVINIX.Atlas.Platform.Data.Adapters
{
    internal static class ExpressionFilterExtensions
    {
        /// <summary>
        /// Used by CombineKeywordFilter to detect and strip surrounding double quotes.
        /// </summary>
        private static readonly char[] QuoteCharacters = "\"".ToCharArray();

        /// <summary>
        /// Stripped from the ends of field names; for example, "[Laps]" becomes "Laps" and then
        /// maps to "LapCount".
        /// </summary>
        private static readonly char[] SessionDetailIndexerCharacters = "[]".ToCharArray();

        /// <summary>
        /// Names not listed pass through unchanged. The default comparer is used, so matching is
        /// case-sensitive.
        /// </summary>
        private static readonly Dictionary<string, string> ItemToFilterMap =
            new Dictionary<string, string>
            {
                {"Laps", "LapCount"},
                {"SessionKey", "SessionGUID"},
                {"TimeOfRecording", "SessionStartDateTime"},
            };

        /// <summary>
        /// Throws for a null expression or a blank sort field. Any direction other than Ascending
        /// becomes Descending.
        /// </summary>
        public static MESL.SqlRace.Domain.Query.SortCriterion ExtractSortCriterion(this Expression expression)
        {
            if (string.IsNullOrWhiteSpace(expression?.SortField))
            {
                throw new InvalidOperationException("SortField is not defined");
            }

            var sortOrder = expression.SortDirection == System.ComponentModel.ListSortDirection.Ascending
                ? MESL.SqlRace.Domain.SortOrder.Ascending
                : MESL.SqlRace.Domain.SortOrder.Descending;

            return new MESL.SqlRace.Domain.Query.SortCriterion(GetItemName(expression.SortField), sortOrder);
        }

        /// <summary>
        /// A null expression, or one with no terms and no keywords, yields null. Terms alone yield
        /// the term filter, and keywords add an Identifier filter through CombineKeywordFilter.
        /// </summary>
        public static MESL.SqlRace.Domain.Query.IFilter ToIFilter(
            this Expression expression)
        {
            if (expression == null)
            {
                return null;
            }

            MESL.SqlRace.Domain.Query.CompositeFilter combinedTermFilter = null;
            if (expression.Terms.Any())
            {
                combinedTermFilter = CreateCombinedTermFilter(expression);
            }

            if (string.IsNullOrEmpty(expression.Keywords))
            {
                return combinedTermFilter;
            }

            return CombineKeywordFilter(expression, combinedTermFilter);
        }

        private static MESL.SqlRace.Domain.Query.IFilter CombineKeywordFilter(
            Expression expression,
            MESL.SqlRace.Domain.Query.IFilter combinedTermFilter)
        {
            MESL.SqlRace.Domain.Query.MatchingRule matchingRule;
            string matchedPhrase;
            // Length above one stops a lone quote from counting as both the opening and the
            // closing quote. For example, "lap 3" in quotes becomes an exact match on lap 3, while
            // unquoted lap 3 is a partial-word match. Trim removes every leading and trailing
            // quote, not just one.
            if (expression.Keywords.Length > 1 &&
                QuoteCharacters.Contains(expression.Keywords[0]) &&
                QuoteCharacters.Contains(expression.Keywords[expression.Keywords.Length - 1]))
            {
                matchingRule = MESL.SqlRace.Domain.Query.MatchingRule.Exact;
                matchedPhrase = expression.Keywords.Trim(QuoteCharacters);
            }
            else
            {
                matchingRule = MESL.SqlRace.Domain.Query.MatchingRule.PartialWord;
                matchedPhrase = expression.Keywords;
            }

            MESL.SqlRace.Domain.Query.ScalarFilter identifierFilter =
                new MESL.SqlRace.Domain.Query.ScalarFilter(
                    "Identifier",
                    matchingRule,
                    matchedPhrase,
                    true);

            // With no term filter the keyword filter stands alone; otherwise both must match.
            if (combinedTermFilter == null)
            {
                return identifierFilter;
            }
            else
            {
                MESL.SqlRace.Domain.Query.CompositeFilter keywordFilter =
                    new MESL.SqlRace.Domain.Query.CompositeFilter(MESL.SqlRace.Domain.Query.CombineType.All);
                keywordFilter.Add(combinedTermFilter);
                keywordFilter.Add(identifierFilter);
                return keywordFilter;
            }
        }

        /// <summary>
        /// For example, terms Driver {A, B} and Laps {10} produce All(Any(Driver = A, Driver = B),
        /// Any(LapCount = 10)).
        /// </summary>
        private static MESL.SqlRace.Domain.Query.CompositeFilter CreateCombinedTermFilter(Expression expression)
        {
            MESL.SqlRace.Domain.Query.CompositeFilter termFilter =
                new MESL.SqlRace.Domain.Query.CompositeFilter(MESL.SqlRace.Domain.Query.CombineType.All);
            foreach (Term term in expression.Terms)
            {
                MESL.SqlRace.Domain.Query.CompositeFilter orFilter =
                    new MESL.SqlRace.Domain.Query.CompositeFilter(MESL.SqlRace.Domain.Query.CombineType.Any);
                foreach (string value in term.Values)
                {
                    orFilter.Add(
                        new MESL.SqlRace.Domain.Query.ScalarFilter(
                            GetItemName(term.GroupName),
                            MESL.SqlRace.Domain.Query.MatchingRule.Exact,
                            value,
                            false));
                }

                termFilter.Add(orFilter);
            }

            return termFilter;
        }

        /// <summary>
        /// Trims each bracket character from both ends in turn, so brackets inside the name are
        /// kept. A null name would throw on the first Trim.
        /// </summary>
        private static string GetItemName(string item)
        {
            foreach (char character in SessionDetailIndexerCharacters)
            {
                item = item.Trim(character);
            }

            if (ItemToFilterMap.TryGetValue(item, out var filterName))
            {
                return filterName;
            }

            return item;
        }
    }
}
