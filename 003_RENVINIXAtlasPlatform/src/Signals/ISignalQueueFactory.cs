/*
 * Declares how SignalQueue instances are created, so code can take a factory instead of calling
 * the constructor.
 */
using RENVINIX.Atlas.Api.Presentation.ViewModels;

namespace RENVINIX.Atlas.Platform.Signals
{
    public interface ISignalQueueFactory
    {
        SignalQueue Create();
    }
}
