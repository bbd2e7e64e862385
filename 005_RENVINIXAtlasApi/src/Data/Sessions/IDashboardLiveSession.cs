/*
 * Contract for a live session shown on a dashboard, holding server and connection details and
 * per-parameter data that can be read by name through the indexer or as a list.
 */
using System;
using System.Collections.Generic;

namespace RENVINIX.Atlas.Api.Data.Sessions
{
	public interface IDashboardLiveSession
	{
		IDashboardParameterData this[string parameterName] { get; }
		string ConnectionString { get; set; }
		long EndTime { get; set; }
		string Identifier { get; set; }
		bool IsStale { get; }
		string Key { get; }
		DateTime LastUpdateTime { get; set; }
		IReadOnlyList<IDashboardParameterData> ParameterData { get; }
		string ServerIpAddress { get; set; }
		string ServerName { get; set; }
		void IncrementUpdateTime(int milliseconds);
		void ResetLastUpdatedTime();
	}
}
