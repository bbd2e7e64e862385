using System.Collections.Generic;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Api.Data.Request
{
	/// <summary>
	/// Statistics are keyed by composite session, so a compared display gets one entry per session.
	/// Lap can differ from the lap that was requested, because it is the lap the statistic was
	/// actually computed for.
	/// </summary>
	public interface IDataStatisticsResult
	{
		/// <summary>
		/// Computed statistic value
		/// </summary>
		IDictionary<CompositeSessionKey, IStatistics> StatisticResult { get; }

		/// <summary>
		/// In case of a lap request, returns the actual lap for which the statistic was computed.
		/// </summary>
		ILap Lap { get; }
	}
}
