/*
 * Subscribes a subclass's Handle method to one signal type on the bus at construction, and ends
 * that subscription when disposed.
 */
using System;

using RENVINIX.Atlas.Api.Core.System;
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Model;

namespace RENVINIX.Atlas.Api.Presentation.CommandSignalHandlers
{
    /// <summary>
    /// Handle a specific type of signal with command results.
    /// </summary>
    public abstract class CommandSignalHandler<TSignal> : DisposableBase, ICommandSignalHandler
        where TSignal :
            SignalBase<Display>
    {
        /// <summary>
        /// Token returned by Subscribe, kept only so it can be disposed later.
        /// </summary>
        private readonly IDisposable subscription;

        protected abstract void Handle(TSignal signal);

        protected CommandSignalHandler(ISignalBus signalBus)
        {
            subscription = signalBus.Subscribe<TSignal>(Handle);
        }

        protected override void OnDisposeManagedResources()
        {
            // Disposing the subscription stops further Handle calls for this signal type.
            subscription.Dispose();
        }
    }

}
