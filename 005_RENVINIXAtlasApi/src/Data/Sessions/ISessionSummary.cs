/*
 * Contract for a session's summary: identity, connection, time span, laps, associates, and an open
 * property dictionary that callers can read, add to, update or remove from.
 * SessionSummaryRefreshed and SessionSummaryItemRemoved let listeners follow those changes.
 */
using System.Collections.Generic;
using RENVINIX.Atlas.Api.Search;
using SELNEVO.Core;
using System;

namespace RENVINIX.Atlas.Api.Data.Sessions
{
	public interface ISessionSummary : IFilterable
	{
		event EventHandler<string> SessionSummaryItemRemoved;
		event EventHandler SessionSummaryRefreshed;
		IReadOnlyList<SessionKey> AssociateKeys { get; }
		string ConnectionString { get; }
		long EndTime { get; }
		IReadOnlyList<IExtendedAssociateDetail> ExtendedAssociates { get; }
		string FileSessionPath { get; set; }
		string Group { get; }
		bool HasAlternates { get; }
		bool HasAssociates { get; }
		string Identifier { get; }
		SessionKey Key { get; }
		IReadOnlyList<ILap> Laps { get; }
		IDictionary<string, object> Properties { get; }
		string SessionType { get; set; }
		long StartTime { get; }
		SessionState State { get; set; }
		DateTime TimeOfRecording { get; }
		string Version { get; }
		string VersionUsedToRecord { get; }
		/// <summary>
		/// invokeRefreshEvent defaults to true; pass false to change a property without the refresh
		/// notification, for example when updating several properties and calling InvokeRefresh
		/// once at the end.
		/// </summary>
		void AddOrUpdateProperty(string propertyName, object value, bool invokeRefreshEvent = true);
		void AddOrUpdateTransientProperty(string propertyName, object value);
		/// <summary>
		/// GetValue reads a property as TValue, while TryGetValue returns it as an object together
		/// with a success flag.
		/// </summary>
		TValue GetValue<TValue>(string propertyName);
		void InvokeRefresh();
		void RefreshProperties(ISessionSummary sessionSummary);
		bool RemoveProperty(string propertyName, bool invokeRefreshEvent = true);
		bool TryGetValue(string key, out object value);
		/// <summary>
		/// Updates a live session's start and end time; laps are optional and default to null.
		/// </summary>
		void UpdateLiveSessionDetails(long startTime, long endTime, IEnumerable<ILap> sessionSummaryLaps = null);
	}
}
