/*
 * Contract exposing a session's state and end time, with events for when the state changes or the
 * session becomes unavailable.
 */
using System;

namespace RENVINIX.Atlas.Api.Data.Sessions
{
	public interface ISessionStateProvider
	{
		event EventHandler<SessionNotAvailableEventArgs> SessionNotAvailable;
		event EventHandler<SessionStateChangedEventArgs> SessionStateChanged;
		long EndTime { get; }
		SessionState State { get; }
	}
}
