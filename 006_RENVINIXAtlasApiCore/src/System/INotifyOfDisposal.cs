using System;

namespace RENVINIX.Atlas.Api.Core.System
{
    /// <summary>
    /// Provides a callback to listen to <see cref="IDisposable.Dispose"/> invocation 
    /// </summary>
    public interface INotifyOfDisposal : IDisposable
    {
        /// <summary>
        /// Occurs when <see cref="IDisposable.Dispose"/> is invoked
        /// </summary>
        event EventHandler Disposed;
    }
}
