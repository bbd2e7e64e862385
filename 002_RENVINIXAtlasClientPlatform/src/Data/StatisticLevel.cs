/*
 * Flags for statistic scope; All (16) is its own bit, not Display|Lap|Session|ReferenceCursor.
 */
using System;

namespace RENVINIX.Atlas.Client.Platform.Data
{
	[Flags]
	public enum StatisticLevel
	{
		None = 0,
		Display = 1,
		Lap = 2,
		Session = 4,
		ReferenceCursor = 8,
		All = 16
	}
}
