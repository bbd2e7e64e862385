/*
 * Turns an exception from a data-source operation into a connection state: server 401 and 403
 * responses get their own states, and anything else counts as invalid.
 */
using RENVINIX.Atlas.Api.Data.DataSource;
using SELNEVO.RTA.API;
using SELNEVO.RTA.Model;
using System;
using System.Net;

namespace RENVINIX.Atlas.Platform.Data.DataSource
{
    internal static class DataSourceConnectionStateConversions
    {
        public static DataSourceConnectionState ToDataSourceConnectionState(this Exception ex)
        {
            // A null exception or any type other than RTAServerException fails this pattern test
            // and falls through to Invalid.
            if (ex is RTAServerException serverException)
            {
                switch (serverException.StatusCode)
                {
                    case HttpStatusCode.Unauthorized:
                        return DataSourceConnectionState.Unauthorized;
                    case HttpStatusCode.Forbidden:
                        return DataSourceConnectionState.Restricted;
                }
            }

            // Reached for non-server exceptions and for server status codes other than 401 and
            // 403, for example a 500.
            return DataSourceConnectionState.Invalid;
        }
    }
}
