/*
 * Wraps the transient marker service, which it gets from a static provider, behind an adapter
 * interface. Each marker request is passed on unchanged with its session key, start time, label
 * and description.
 */
using System.Diagnostics.CodeAnalysis;
using RENVINIX.Atlas.Platform.Interfaces.Data.Adapters;
using SELNEVO.Core;
using MESL.SqlRace.Domain;

namespace RENVINIX.Atlas.Platform.Data.Adapters
{
    [ExcludeFromCodeCoverage]
    internal class SessionMarkerServiceAdapter : ISessionMarkerServiceAdapter
    {
        private readonly ISessionTransientMarkerService sessionTransientMarkerService;

        public SessionMarkerServiceAdapter()
        {
            // The service is fetched once here and reused by every call on this instance.
            this.sessionTransientMarkerService = SessionTransientMarkerServiceProvider.SessionTransientMarkerService();
        }

        public void AddTransientMarker(SessionKey sessionKey, long markerStartTime, string label, string description)
        {
            this.sessionTransientMarkerService.AddTransientMarker(sessionKey, markerStartTime, label, description);
        }
    }
}
