/*
 * Startup status reporting: each event, completion or status change, has a Raise method that takes
 * the same arguments.
 */
using System;

namespace RENVINIX.Atlas.Api.Initialisation
{
    public interface IInitialisationStatusCoordinator
    {
        event EventHandler InitialisationCompleted;

        event EventHandler<InitialisationStatusEventArgs> StatusChanged;

        void RaiseInitialisationCompleted();

        void RaiseStatusChanged(InitialisationStatusEventArgs eventArgs);
    }
}
