/*
 * Translates a search expression into an RTA filter and sort list. Keywords become a
 * contains-match on the identifier. Each term becomes an any-of group over its values on the
 * matching "details." property, and all groups are combined with an all-of criterion. The sort
 * field is mapped to one or more RTA property names. A null expression, or one that yields no
 * criteria, gives a null criterion and an empty sort list.
 */
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Properties;
using RENVINIX.Atlas.Api.Search;
using SELNEVO.Core;
using SELNEVO.RTA.Model.Filters;
using SELNEVO.RTA.Model.Index;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace RENVINIX.Atlas.Platform.RTA;

public static class ExpressionQueryExtensions
{
    /// <summary>
    /// Returns a tuple so the filter and the sorts can be passed separately to the session query.
    /// Because this is an extension method, it can be called on a null expression.
    /// </summary>
    public static (FilterCriterion? criterion, IList<PropertySort> sorts) ToRtaQuery(this Expression expression)
    {
        var criteria = new List<FilterCriterion>();
        var sorts = new List<PropertySort>();

        if (expression != null)
        {
            if (!string.IsNullOrWhiteSpace(expression.Keywords))
            {
                // Whitespace-only keywords are skipped by the check above, so they never add an
                // empty contains filter.
                criteria.Add(FilterCriterion.Where("identifier", FilterCondition.Contains(expression.Keywords)));
            }

            if (expression.Terms != null)
            {
                // A term value equal to this resource string is not sent as a literal value. It
                // becomes a separate Match criterion on the same property.
                var filterUnspecifiedToken = Resources.FilterUnspecifiedItemValue;

                foreach (var term in expression.Terms)
                {
                    var hasUnspecifiedCriteria = false;
                    var criteriaValues = new List<string>(term.Values.Count);
                    foreach (var value in term.Values)
                    {
                        if (value == filterUnspecifiedToken)
                        {
                            hasUnspecifiedCriteria = true;
                        }
                        else
                        {
                            criteriaValues.Add(value);
                        }
                    }

                    // Holds at most two criteria: the In list of explicit values and the Match
                    // criterion for the unspecified token. For example, values ["A", token] on
                    // group "Driver" give Any(In(details.Driver, ["A"]), Match(details.Driver)).
                    var termCriteria = new List<FilterCriterion>(2);
                    var propertyName = "details." + term.GroupName;

                    if (criteriaValues.Count > 0)
                    {
                        termCriteria.Add(FilterCriterion.Where(propertyName, FilterCondition.In(criteriaValues)));
                    }
                    if (hasUnspecifiedCriteria)
                    {
                        termCriteria.Add(FilterCriterion.Match(propertyName));
                    }

                    // A term with no values adds nothing, so it does not narrow the result.
                    if (termCriteria.Count > 0)
                    {
                        criteria.Add(FilterCriterion.Any(termCriteria));
                    }
                }
            }

            if (expression.SortField != null)
            {
                var propertyNames = new List<string>();
                // Only these summary property names are recognised here. Any other name falls
                // through to the bracketed-column check below.
                switch (expression.SortField)
                {
                    case nameof(IServiceSessionSummary.State):
                        propertyNames.Add("state");
                        break;

                    case nameof(IServiceSessionSummary.TimeOfRecording):
                        propertyNames.Add("timestamp");
                        break;

                    case nameof(IServiceSessionSummary.StartTime):
                        propertyNames.Add("startTimestamp");
                        break;

                    case nameof(IServiceSessionSummary.EndTime):
                        propertyNames.Add("endTimestamp");
                        break;

                    case nameof(IServiceSessionSummary.Identifier):
                        propertyNames.Add("identifier");
                        break;

                    case nameof(IServiceSessionSummary.SessionType):
                        propertyNames.Add("type");
                        break;

                    // Version ordering sorts by group first and then by version, so this case adds
                    // two sort keys in that order.
                    case "VersionString":
                        propertyNames.Add("group");
                        propertyNames.Add("version");
                        break;
                }

                // A name of the form "[Column]" sorts on a details column. For example, "[Driver]"
                // gives "details.Driver". Anything unmatched leaves the list empty, so no sort is
                // applied.
                if (propertyNames.Count == 0)
                {
                    var matcher = new Regex(@"^\[(.+)\]$");
                    var match = matcher.Match(expression.SortField);
                    if (match.Success)
                    {
                        var columnName = match.Groups[1].Value;
                        propertyNames.Add("details." + columnName);
                    }
                }

                // Every direction other than Ascending, including the default value, produces
                // descending sorts.
                var isAscendingSortDirection = expression.SortDirection == System.ComponentModel.ListSortDirection.Ascending;
                foreach (var propertyName in propertyNames)
                {
                    sorts.Add(isAscendingSortDirection ? PropertySort.Asc(propertyName) : PropertySort.Desc(propertyName));
                }
            }
        }

        return (criteria.Count > 0 ? FilterCriterion.All(criteria) : null, sorts);
    }
}
