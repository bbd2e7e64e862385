using RENVINIX.Atlas.Api.Core.Data;
using RENVINIX.Atlas.Api.Core.Sessions;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Client.Platform.Sessions
{
    /// <summary>
    /// Representation of a client session
    /// </summary>
    public interface ISession
    {
        /// <summary>
        /// Gets the instance identifier
        /// </summary>
        SessionIdentifier InstanceIdentifier { get; }

        /// <summary>
        /// Gets the key of the session
        /// </summary>
        SessionKey Key { get; }

        /// <summary>
        /// Gets the name of the session
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the state of the session
        /// </summary>
        SessionState State { get; }

        /// <summary>
        /// Gets the time range of the session
        /// </summary>
        TimeRange TimeRange { get; }
    }
}
