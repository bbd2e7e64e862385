/*
 * Extends the public session controller with disposal, closed-interval behaviour and read-only
 * access to a transient channels adapter.
 */
using System;
using RENVINIX.Atlas.Api.Data;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Platform.Interfaces.Data.Adapters;

namespace RENVINIX.Atlas.Platform.Interfaces.Data.Sessions
{
    internal interface ISessionControllerInternal : ISessionController, IDisposable, IClosedInterval
    {
        ITransientChannelsAdapter TransientChannels { get; }
        
    }
}
