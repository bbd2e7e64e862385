/*
 * Each Create call returns a new, separate instance with its own Progress and its own subscribers.
 */
namespace RENVINIX.Atlas.Platform.Data.Sessions
{
    using RENVINIX.Atlas.Api.Data.Sessions;

    internal sealed class ProgressSessionProcessingStatusUpdateFactory : IProgressSessionProcessingStatusUpdateFactory
    {
        public IProgressSessionProcessingStatusUpdate Create() => new ProgressSessionProcessingStatusUpdate();
    }
}
