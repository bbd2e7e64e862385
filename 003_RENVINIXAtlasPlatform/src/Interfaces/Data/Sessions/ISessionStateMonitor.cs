/*
 * Watches a session state provider of type T, raises end time, state change and not-available
 * events, and is disposable.
 */
using System;
using RENVINIX.Atlas.Api.Data.Sessions;

namespace RENVINIX.Atlas.Platform.Interfaces.Data.Sessions
{
    internal interface ISessionStateMonitor<T> : IDisposable where T : ISessionStateProvider
    {
        event EventHandler EndTimeChanged;
        event EventHandler<SessionStateChangedEventArgs> StateChanged;
        event EventHandler<SessionNotAvailableEventArgs> NotAvailable;
    }
}
