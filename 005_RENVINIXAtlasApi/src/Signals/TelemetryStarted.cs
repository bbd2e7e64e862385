using RENVINIX.Atlas.Api.Core.Signals;
using System;

namespace RENVINIX.Atlas.Api.Signals
{
    /// <summary>
    /// Notifies the system that telemetry has started with the specified trace identifier.
    /// </summary>
    public sealed class TelemetryStarted : SignalBase<Guid>
    {
        /// <summary>
        /// The Guid is the trace identifier for this telemetry run.
        /// </summary>
        public TelemetryStarted(Guid data) : base(data)
        {
            
        }
    }
}
