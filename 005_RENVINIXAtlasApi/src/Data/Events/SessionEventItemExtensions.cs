/*
 * Linear searches over a list of session events for a matching event at a timestamp other than the
 * current one. Each returns the first match met in its scan direction, so next and previous follow
 * time only when the list is ordered by timestamp; the timestamp searches return long.MaxValue
 * when nothing matches.
 */
using System.Collections.Generic;

namespace RENVINIX.Atlas.Api.Data.Events
{
    public static class SessionEventItemExtensions
    {
        public static long GetNextTimestampForEvent(this IReadOnlyList<SessionEventItem> sessionEventData,
                                                    long currentPoint, string eventToSearchFor)
        {
            // Scans from the front and treats the first null entry as the end of the data, unlike
            // the backward scans, which skip nulls.
            for (var i = 0; i < sessionEventData.Count; i++)
            {
                if (sessionEventData[i] == null)
                {
                    return long.MaxValue;
                }

                // Matches on DisplayId and skips an event exactly at currentPoint, so with matches
                // at 10 and 20 and currentPoint 10 the result is 20.
                if (sessionEventData[i].DisplayId != eventToSearchFor || sessionEventData[i].TimeStamp == currentPoint)
                {
                    continue;
                }

                return sessionEventData[i].TimeStamp;
            }

            return long.MaxValue;
        }

        public static SessionEventItem GetPreviousEvent(this IReadOnlyList<SessionEventItem> sessionEventData,
                                                        long currentPoint, int eventIdToSearchFor)
        {
            for (var i = sessionEventData.Count - 1; i >= 0; i--)
            {
                if (sessionEventData[i] == null)
                {
                    continue;
                }

                // Matches on DefinitionKey rather than DisplayId and returns the event itself, or
                // null when none qualifies.
                if (sessionEventData[i].DefinitionKey == eventIdToSearchFor &&
                    sessionEventData[i].TimeStamp != currentPoint)
                {
                    return sessionEventData[i];
                }
            }

            return null;
        }

        public static long GetPreviousTimestampForEvent(this IReadOnlyList<SessionEventItem> sessionEventData,
                                                        long currentPoint, string eventToSearchFor)
        {
            for (var i = sessionEventData.Count - 1; i >= 0; i--)
            {
                if (sessionEventData[i] == null)
                {
                    continue;
                }

                if (sessionEventData[i].DisplayId != eventToSearchFor)
                {
                    continue;
                }

                if (sessionEventData[i].TimeStamp == currentPoint)
                {
                    continue;
                }

                return sessionEventData[i].TimeStamp;
            }

            return long.MaxValue;
        }
    }
}
