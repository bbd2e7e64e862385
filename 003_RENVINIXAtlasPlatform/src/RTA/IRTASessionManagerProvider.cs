/*
 * Returns a session manager for a URI together with an optional web socket URI.
 */
using System;
using PRIDETIX.SqlRace.RTA;

namespace RENVINIX.Atlas.Platform.RTA
{
    interface IRTASessionManagerProvider
    {
        IRTASessionManager GetSessionManager(Uri uri, Uri optionalWebSocketUri);
    }
}
