/*
 * Signal with no generic payload that carries a composite session key and a composite session
 * container identifier as read-only properties.
 */
using RENVINIX.Atlas.Api.Core.Sessions;
using RENVINIX.Atlas.Api.Core.Signals;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Api.Signals
{
    public sealed class SecondarySessionCompareLapChanged : SignalBase
    {
        /// <summary>
        /// Key comes before identifier here, the reverse of the property order below; both values
        /// are stored unchecked and never change afterwards.
        /// </summary>
        public SecondarySessionCompareLapChanged(CompositeSessionKey compositeSessionKey, CompositeSessionContainerIdentifier compositeSessionContainerIdentifier)
        {
            CompositeSessionKey = compositeSessionKey;
            CompositeSessionContainerIdentifier = compositeSessionContainerIdentifier;
        }

        public CompositeSessionContainerIdentifier CompositeSessionContainerIdentifier { get; }
        public CompositeSessionKey CompositeSessionKey { get; }
    }
}
