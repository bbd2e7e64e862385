/*
 * Filters a list of parameter sets by a search text and returns the matches in ranked order.
 * Search lowercases the text and uses wildcard matching if it contains an asterisk, or plain
 * substring matching if not. Each hit goes into a ParameterSearchResults under its index in the
 * input list: name hits are primary, and description or application group hits are secondary.
 * OrderResults then turns those indices back into parameter sets. It puts primary before secondary
 * and shortest name first, and stops once the requested maximum is reached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using RENVINIX.Atlas.Api.Search;

namespace RENVINIX.Atlas.Platform.Search;

internal sealed class ParameterFilterService : IParameterFilterService
{
    /// <summary>
    /// A maximumResults of -1 means no limit. Matching is done against the parameters' lowercase
    /// search fields, so it depends on those fields holding lowercase text.
    /// </summary>
    public IReadOnlyList<IParameterSetSearch> Search(string searchText, IReadOnlyList<IParameterSetSearch> parameters, int maximumResults = -1)
    {
        searchText = searchText.ToLower();
        var searchResults = new ParameterSearchResults();
        // count is the parameter's position in parameters and becomes the dictionary key, so each
        // key is unique and OrderResults can index back into the same list.
        var count = 0;

        if (IsWildCardSearch(searchText))
        {
            var pattern = CreateWildcardPattern(searchText);
            foreach (var parameter in parameters)
            {
                // A name hit goes to Primary and skips the other checks, so a parameter lands in
                // at most one of the two dictionaries; the stored value is the name length used
                // for ranking.
                if (pattern.IsMatch(parameter.SearchNameLowerCase))
                {
                    searchResults.Primary.Add(count, parameter.SearchNameLength);
                }
                else
                {
                    if (pattern.IsMatch(parameter.SearchDescriptionLowerCase)
                        || pattern.IsMatch(parameter.SearchApplicationGroupLowerCase))
                    {
                        searchResults.Secondary.Add(count, parameter.SearchNameLength);
                    }
                }

                count++;
            }
        }
        else
        {
            foreach (var parameter in parameters)
            {
                // Without an asterisk a plain substring test is used, e.g. "spe" matches the name
                // "enginespeed".
                if (parameter.SearchNameLowerCase.Contains(searchText))
                {
                    searchResults.Primary.Add(count, parameter.SearchNameLength);
                }
                else
                {
                    if (parameter.SearchDescriptionLowerCase.Contains(searchText)
                        || parameter.SearchApplicationGroupLowerCase.Contains(searchText))
                    {
                        searchResults.Secondary.Add(count, parameter.SearchNameLength);
                    }
                }

                count++;
            }
        }

        return OrderResults(searchResults, parameters, maximumResults);
    }

    private WildcardPattern CreateWildcardPattern(string searchText)
    {
        // The pattern is padded with leading and trailing asterisks so it matches anywhere in the
        // text, e.g. "eng*spd" becomes "*eng*spd*".
        if (!searchText.StartsWith("*", StringComparison.Ordinal))
        {
            searchText = searchText.Insert(0, "*");
        }

        if (!searchText.EndsWith("*", StringComparison.Ordinal))
        {
            searchText += "*";
        }

        return new WildcardPattern(searchText);
    }

    private bool IsWildCardSearch(string searchText)
    {
        return searchText.Contains("*");
    }

    private bool MaximumResultCountReached(int parameterCount, int maximumResults)
    {
        // -1 disables the limit; otherwise the limit counts as reached once the running total
        // meets or passes it.
        return maximumResults != -1 && parameterCount >= maximumResults;
    }

    private IReadOnlyList<IParameterSetSearch> OrderResults(
        ParameterSearchResults searchResults,
        IReadOnlyList<IParameterSetSearch> parameters,
        int maximumResults)
    {
        var sortedParameters = new List<IParameterSetSearch>();
        var parameterList = new List<IParameterSetSearch>();
        var count = 0;

        // Grouping by name length and sorting the groups ascending puts shorter names first;
        // within a group the parameters are ordered by SearchName.
        var primaryParameters = searchResults.Primary.GroupBy(key => key.Value).OrderBy(x => x.Key);
        foreach (var searchResult in primaryParameters)
        {
            parameterList.Clear();

            foreach (var searchedParameter in searchResult)
            {
                var parameter = parameters[searchedParameter.Key];
                parameterList.Add(parameter);
            }

            var orderedParameterList = parameterList.OrderBy(x => x.SearchName);

            sortedParameters.AddRange(orderedParameterList);
            count += parameterList.Count;
            // The limit is only checked after a whole group is added, so the result can exceed
            // maximumResults: with a limit of 2 and three primary matches whose names are all 5
            // long, all three are returned.
            if (MaximumResultCountReached(count, maximumResults))
            {
                return sortedParameters;
            }
        }

        // Secondary matches are reached only when the primary ones stayed below the limit, and
        // count carries on from the primary total.
        var secondaryParameters = searchResults.Secondary.GroupBy(key => key.Value).OrderBy(x => x.Key);
        foreach (var searchResult in secondaryParameters)
        {
            parameterList.Clear();

            foreach (var searchedParameter in searchResult)
            {
                var parameter = parameters[searchedParameter.Key];
                parameterList.Add(parameter);

            }

            {
                var orderedParameterList = parameterList.OrderBy(x => x.SearchName);

                sortedParameters.AddRange(orderedParameterList);
                count += parameterList.Count;

                if (MaximumResultCountReached(count, maximumResults))
                {
                    return sortedParameters;
                }
            }
        }

        return sortedParameters;
    }
}
