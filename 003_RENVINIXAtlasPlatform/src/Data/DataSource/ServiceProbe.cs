/*
 * Checks whether an RTA service at a URI answers, without needing a data source. A short-lived
 * HTTP client is given the optional access token and requests service info. Success yields Active,
 * cancellation propagates, and any other exception is mapped to a state by the
 * ToDataSourceConnectionState extension. The using block disposes the client even when the request
 * throws.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using RENVINIX.Atlas.Api.Data.DataSource;
using SELNEVO.RTA.API;

namespace RENVINIX.Atlas.Platform.Data.DataSource
{
    internal sealed class ServiceProbe : IServiceProbe
    {
        public async Task<DataSourceConnectionState> ProbeServiceConnectionStateAsync(
            Uri uri,
            string accessToken = null,
            CancellationToken cancellationToken = default)
        {
            try
            {
                using (var rtaClient = new HttpRTAClient(uri ?? throw new ArgumentNullException(nameof(accessToken))))
                {
                    rtaClient.SetAccessToken(accessToken);
                    await rtaClient.GetServiceInfoAsync(cancellationToken);
                }

                return DataSourceConnectionState.Active;
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                return ex.ToDataSourceConnectionState();
            }
        }
    }
}
