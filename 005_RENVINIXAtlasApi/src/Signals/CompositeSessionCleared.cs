/*
 * Signal with no generic payload that carries a composite session container identifier and a
 * composite session identifier as read-only properties.
 */
using RENVINIX.Atlas.Api.Core.Sessions;
using RENVINIX.Atlas.Api.Core.Signals;

namespace RENVINIX.Atlas.Api.Signals
{
    public sealed class CompositeSessionCleared : SignalBase
    {
        public CompositeSessionCleared(CompositeSessionContainerIdentifier compositeSessionContainerIdentifier, CompositeSessionIdentifier compositeSessionIdentifier)
        {
            // Both identifiers are stored exactly as given, with no check, and cannot change after
            // construction.
            CompositeSessionContainerIdentifier = compositeSessionContainerIdentifier;
            CompositeSessionIdentifier = compositeSessionIdentifier;
        }

        public CompositeSessionContainerIdentifier CompositeSessionContainerIdentifier { get; }
        public CompositeSessionIdentifier CompositeSessionIdentifier { get; }
    }
}
