/*
 * Creates a monitor typed to the given provider, so the monitor's T matches the argument.
 */
using System.ComponentModel.Composition;
using RENVINIX.Atlas.Api.Data.Sessions;

namespace RENVINIX.Atlas.Platform.Interfaces.Data.Sessions
{
    internal interface ISessionStateMonitorFactory
    {
        ISessionStateMonitor<T> Create<T>(T sessionStateProvider) where T : ISessionStateProvider;
    }
}
