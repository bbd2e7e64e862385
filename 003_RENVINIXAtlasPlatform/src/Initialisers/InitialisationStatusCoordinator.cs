/*
 * Holds the two startup events and raises them synchronously on the caller's thread. With no
 * subscribers the null-conditional calls do nothing, so an event raised before anyone subscribes
 * is dropped.
 */
using RENVINIX.Atlas.Api.Initialisation;

namespace RENVINIX.Atlas.Platform.Initialisers
{
    internal sealed class InitialisationStatusCoordinator : IInitialisationStatusCoordinator
    {
        public event EventHandler? InitialisationCompleted;
        public event EventHandler<InitialisationStatusEventArgs>? StatusChanged;

        public void RaiseInitialisationCompleted()
        {
            InitialisationCompleted?.Invoke(this, new EventArgs());
        }

        public void RaiseStatusChanged(InitialisationStatusEventArgs eventArgs)
        {
            StatusChanged?.Invoke(this, eventArgs);
        }
    }
}
