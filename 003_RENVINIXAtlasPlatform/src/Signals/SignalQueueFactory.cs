using RENVINIX.Atlas.Api.Presentation.ViewModels;

namespace RENVINIX.Atlas.Platform.Signals
{
    /// <summary>
    /// Every call makes a new, empty queue.
    /// </summary>
    internal sealed class SignalQueueFactory : ISignalQueueFactory
    {
        public SignalQueue Create()
        {
            return new SignalQueue();
        }
    }
}
