/*
 * Predicates that group SessionCompareMode values, plus a helper that lists all of them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RENVINIX.Atlas.Api.Data.Sessions;

namespace RENVINIX.Atlas.Api.Extensions
{
    public static class SessionCompareModeExtensions
    {
        public static bool IsFastestLapMode(this SessionCompareMode sessionCompareMode)
        {
            return sessionCompareMode == SessionCompareMode.FastestLap;
        }

        public static bool IsLapMode(this SessionCompareMode sessionCompareMode)
        {
            // FastestLap counts as a lap mode here, and it also satisfies IsFastestLapMode.
            return sessionCompareMode == SessionCompareMode.SingleLap || sessionCompareMode == SessionCompareMode.FastestLap;
        }

        public static bool IsWholeSessionMode(this SessionCompareMode sessionCompareMode)
        {
            // Any mode other than these two, including the lap modes, returns false.
            return sessionCompareMode == SessionCompareMode.SingleSession ||
                   sessionCompareMode == SessionCompareMode.AbsoluteWholeSession;
        }

        /// <summary>
        /// Ignores the value it is called on and returns every defined mode in a new list, in the
        /// underlying-value order that Enum.GetValues produces.
        /// </summary>
        public static IList<SessionCompareMode> ToList(this SessionCompareMode sessionCompareMode)
        {
            return Enum.GetValues(typeof(SessionCompareMode)).Cast<SessionCompareMode>().ToList();
        }
    }
}
