/*
 * Sends status messages on a signal bus by wrapping text and a state in StatusMessageDetails
 * inside a StatusMessage signal.
 */
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Properties;
using RENVINIX.Atlas.Api.Signals;
using RENVINIX.Atlas.Api.Status;

namespace RENVINIX.Atlas.Api.Extensions
{
    public static class StatusMessageExtensions
    {
        /// <summary>
        /// Shorthand for SendStatusMessage with the Error state.
        /// </summary>
        public static void SendErrorMessage(this ISignalBus signalBus, string message)
        {
            signalBus.SendStatusMessage(message, StatusMessageState.Error);
        }

        public static void SendStatusMessage(this ISignalBus signalBus, string message, StatusMessageState state = StatusMessageState.Normal)
        {
            // The third detail argument is passed as null here; the state defaults to Normal.
            signalBus.Send(new StatusMessage(new StatusMessageDetails(message, state, null)));
        }

        public static void SendStatusMessageReady(this ISignalBus signalBus)
        {
            // Sends the ready text from resources in the Normal state.
            signalBus.Send(new StatusMessage(new StatusMessageDetails(Resources.StatusMessageReady, StatusMessageState.Normal, null)));
        }
    }
}
