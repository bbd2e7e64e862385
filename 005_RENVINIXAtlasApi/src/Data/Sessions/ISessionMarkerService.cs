/*
 * Contract for adding a transient marker, with a label and description, to a session at a start
 * time.
 */
using SELNEVO.Core;

namespace RENVINIX.Atlas.Api.Data.Sessions
{
	public interface ISessionMarkerService
	{
		void AddTransientMarker(SessionKey sessionKey, long markerStartTime, string label, string description);
	}
}
