using RENVINIX.Atlas.Api.Core.Data;
using RENVINIX.Atlas.Api.Core.Sessions;
using RENVINIX.Atlas.Client.Platform.Data;
using SELNEVO.Core;
using System;
using System.Collections.Generic;

namespace RENVINIX.Atlas.Client.Platform.Sessions
{
    /// <summary>
    /// Representation of a composite session
    /// </summary>
    public interface ICompositeSession
    {
        /// <summary>
        /// Gets the cursor point
        /// </summary>
        long CursorPoint { get; }

        /// <summary>
        /// Gets the identifier of the composite session
        /// </summary>
        string Identifier { get; }

        /// <summary>
        /// Gets the instance identifier
        /// </summary>
        CompositeSessionIdentifier InstanceIdentifier { get; }

        /// <summary>
        /// Gets whether the composite session is the primary session
        /// </summary>
        bool IsPrimary { get; }

        /// <summary>
        /// Gets the key
        /// </summary>
        CompositeSessionKey Key { get; }

        /// <summary>
        /// Gets the laps
        /// </summary>
        IReadOnlyList<ILap> Laps { get; }

        /// <summary>
        /// Gets the offset
        /// </summary>
        long Offset { get; }

        /// <summary>
        /// Gets the start time of the composite session
        /// </summary>
        DateTime SessionEpoch { get; }

        /// <summary>
        /// Gets the sessions within the composite session
        /// </summary>
        IEnumerable<ISession> Sessions { get; }

        /// <summary>
        /// Gets the state of the session
        /// </summary>
        SessionState State { get; }

        /// <summary>
        /// Gets the range of timebases for the composite
        /// </summary>
        TimeRange TimebaseRange { get; }

        /// <summary>
        /// Gets the time range of the session
        /// </summary>
        TimeRange TimeRange { get; }
    }
}
