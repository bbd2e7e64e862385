using System.ComponentModel.Composition;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Platform.Interfaces.Data.Adapters;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Platform.Data.Sessions
{
    /// <summary>
    /// Provider for session markers
    /// </summary>
    public sealed class SessionMarkerService : ISessionMarkerService
    {
        private readonly ISessionMarkerServiceAdapter sessionMarkerServiceAdapter;
        /// <summary>
        /// Initializes the service with the session marker service adapter
        /// </summary>
        /// <param name="sessionMarkerServiceAdapter"></param>
        public SessionMarkerService(ISessionMarkerServiceAdapter sessionMarkerServiceAdapter)
        {
            // The adapter is stored as supplied and used on every call, so a null passed in only
            // fails when a marker is added.
            this.sessionMarkerServiceAdapter = sessionMarkerServiceAdapter;
        }

        /// <summary>
        /// Add transient <see cref="SessionMarker"/> through the session marker service adapter
        /// </summary>
        /// <param name="sessionKey"><see cref="SessionKey"/></param>
        /// <param name="markerStartTime">start time</param>
        /// <param name="label">Label</param>
        /// <param name="description">Description</param>
        public void AddTransientMarker(SessionKey sessionKey, long markerStartTime, string label, string description)
        {
            // Forwards the call unchanged to the adapter; no argument is checked here, so null
            // keys or labels reach the adapter as given.
            sessionMarkerServiceAdapter.AddTransientMarker(sessionKey, markerStartTime, label, description);
        }
    }
}
