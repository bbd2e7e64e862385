/*
 * Derives an event identifier from a definition's description, trying a colon delimiter first and
 * then a space followed by an opening square bracket.
 */
using RENVINIX.Atlas.Api.Data.Events.Interfaces;
using RENVINIX.Atlas.Api.Extensions;

namespace RENVINIX.Atlas.Api.Data.Events
{
    public static class EventDefinitionExtension
    {
        private static readonly string[] SpaceSquareBracketDelimiter = {
                                                                           " ["
                                                                       };

        private const char ColonDelimiter = ':';

        public static string ConvertDefinitionToId(this IEventDefinition eventDefinition)
        {
            // A null definition passes a null description, which gives an empty identifier.
            return ConvertDefinitionToId(eventDefinition?.Description);
        }

        public static string ConvertDefinitionToId(string description)
        {
            string identifier = string.Empty;

            if (string.IsNullOrEmpty(description))
            {
                return identifier;
            }

            // attempt to locate with colon delimiter
            string[] delimiterDataSet = description.Split(ColonDelimiter);
            // Both sides of the first colon must be non-empty, e.g. "ABC:info" gives "ABC", while
            // "ABC:" and ":info" fall through to the bracket rule.
            if (delimiterDataSet.Length > 1 && delimiterDataSet[0].Length > 0 && delimiterDataSet[1].Length > 0)
            {
                identifier = delimiterDataSet[0];
            }

            // Attempt to locate with Space-Square Bracket delimiter
            if (identifier == string.Empty)
            {
                // For example, "Name [12]" gives "Name". If neither rule matches, the result is an
                // empty string.
                delimiterDataSet = description.Split(SpaceSquareBracketDelimiter, System.StringSplitOptions.None);
                if (delimiterDataSet.Length > 1 && delimiterDataSet[0].Length > 0 && delimiterDataSet[1].Length > 0)
                {
                    identifier = delimiterDataSet[0];
                }
            }

            return identifier;
        }
    }
}
