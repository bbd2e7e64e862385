/*
 * Login returns an access token and a DataSourceConnectionState together in one tuple. Logout is
 * synchronous and takes a logout Uri and a client id.
 */
using System.Threading;
using System.Threading.Tasks;

namespace RENVINIX.Atlas.Api.Data.DataSource
{
    public interface IServiceAuthorization
    {
        Task<(ServiceAccessToken token, DataSourceConnectionState state)> ServiceLoginAsync(ServiceConfig config, CancellationToken cancellationToken = default(CancellationToken));
        void ServiceLogout(System.Uri logoutUri, string clientId);
    }
}
