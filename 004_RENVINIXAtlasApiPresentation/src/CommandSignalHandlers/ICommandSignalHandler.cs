using System;

namespace RENVINIX.Atlas.Api.Presentation.CommandSignalHandlers
{
    /// <summary>
    /// A handler that subscribes itself to a command-result signal and releases the subscription
    /// when disposed.
    /// </summary>
    public interface ICommandSignalHandler : IDisposable
    {
    }
}
