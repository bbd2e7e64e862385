/*
 * Probes a service Uri and returns a DataSourceConnectionState. The access token is optional and
 * defaults to null.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace RENVINIX.Atlas.Api.Data.DataSource
{
    public interface IServiceProbe
    {
        Task<DataSourceConnectionState> ProbeServiceConnectionStateAsync(Uri uri, string accessToken = null, CancellationToken cancellationToken = default(CancellationToken));
    }
}
