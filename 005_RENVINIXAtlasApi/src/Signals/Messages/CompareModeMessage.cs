/*
 * Immutable signal message pairing a composite session container with a SessionCompareMode; both
 * values are set once in the constructor.
 */
using RENVINIX.Atlas.Api.Data.Sessions;

namespace RENVINIX.Atlas.Api.Signals.Messages
{
    public sealed class CompareModeMessage
    {
        public CompareModeMessage(ICompositeSessionContainerController container, SessionCompareMode mode)
        {
            Container = container;
            Mode = mode;
        }

        public ICompositeSessionContainerController Container { get; }

        public SessionCompareMode Mode { get; }
    }
}
