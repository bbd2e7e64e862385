/*
 * Clips a requested range to the session's bounds, reporting false when nothing is left.
 */
using System;
using RENVINIX.Atlas.Api.Data;
using RENVINIX.Atlas.Api.Data.Sessions;

namespace RENVINIX.Atlas.Platform.Data
{
	internal static class CompositeSessionControllerExtensions
	{
		public static bool TryValidateTimeRange(this ICompositeSessionController session, long rangeStart, long rangeEnd, out IDataRange dataRange)
		{
			var sessionStartTime = session.StartTime;
			var sessionEndTime = session.EndTime;

			rangeStart = Math.Max(rangeStart, sessionStartTime);
			rangeEnd = Math.Min(rangeEnd, sessionEndTime);

			dataRange = null;

			// With a session of 100 to 200, a request of 50 to 150 yields 100 to 150; a request of
			// 250 to 300 keeps its start of 250, which is past the end, so the method returns
			// false with dataRange null.
			if (rangeStart > sessionEndTime 
				|| rangeEnd < sessionStartTime)
			{
				return false;
			}

			dataRange = new DataRange(rangeStart, rangeEnd);
			return true;
		}
	}
}
