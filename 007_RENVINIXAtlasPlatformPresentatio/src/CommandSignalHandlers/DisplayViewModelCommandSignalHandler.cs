/*
 * Base for command signal handlers that act only on signals for one display view model.
 * RegisterFor binds the handler to its view model. Until that happens, Handle logs a warning and
 * drops each signal. After it, Handle passes a signal's Display to the subclass's Execute only
 * when its identity matches the owner's scope identity.
 */
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Model;
using RENVINIX.Atlas.Api.Presentation.CommandSignalHandlers;
using RENVINIX.Atlas.Api.Presentation.ViewModels;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.CommandSignalHandlers
{
    public abstract class DisplayViewModelCommandSignalHandler<TSignal> :
        CommandSignalHandler<TSignal>, IDisplayViewModelCommandSignalHandler
        where TSignal : SignalBase<Display>
    {
        protected ILogger Logger;
        protected IDisplayViewModel Owner;

        protected DisplayViewModelCommandSignalHandler(ISignalBus signalBus, ILogger logger)
            : base(signalBus)
        {
            Logger = logger;
        }

        public void RegisterFor(IDisplayViewModel owner)
        {
            Owner = owner;
        }

        protected abstract void Execute(Display display);

        protected override void Handle(TSignal printDisplay)
        {
            if (Owner == null)
            {
                Logger.Warning($"{GetType().Name} created, but not registered for an owner. This indicates something is missing.");
                return;
            }

            // With two open displays that each have a registered handler, a signal carrying the
            // second display's identity reaches both handlers, but only the second one runs
            // Execute.
            if (!Owner.ScopeIdentity.Identity.Equals(printDisplay.Data.Identity))
            {
                return;
            }

            Execute(printDisplay.Data);
        }
    }
}
