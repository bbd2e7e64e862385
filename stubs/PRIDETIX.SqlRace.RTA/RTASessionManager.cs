// Stands in for the outside library PRIDETIX.SqlRace.RTA (RTASessionManager): working replacement.
// Browsing goes to the service through the HTTP client; opening a session fetches its data in the
// session-data library's export form, imports it into the transient store under the key asked for,
// and loads it from there. All of a session's parameters come with it.
namespace PRIDETIX.SqlRace.RTA
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Security.Cryptography;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    using MESL.SqlRace.Domain;
    using SELNEVO.Core;
    using SELNEVO.RTA.API;
    using SELNEVO.RTA.Model;
    using SELNEVO.RTA.Model.Index;

    public sealed class RTASessionManager : IRTASessionManager
    {
        private readonly HttpRTAClient client;
        private readonly SessionManager sessionManager;
        private readonly TransientConnectionInformation transientConnection;
        private readonly SemaphoreSlim storeLock = new SemaphoreSlim(1, 1);
        private bool disposed;

        private RTASessionManager(SessionManager sessionManager, TransientConnectionInformation transientConnection, Uri uri, Uri webSocketUri)
        {
            this.sessionManager = sessionManager;
            this.transientConnection = transientConnection;
            // Live updates over the WebSocket address are not taken: sessions are fetched whole.
            this.client = new HttpRTAClient(uri);
        }

        /// <summary>The manager for the service at the URI; the WebSocket URI may be null.</summary>
        public static IRTASessionManager Open(SessionManager sessionManager, TransientConnectionInformation transientConnection, Uri uri, Uri webSocketUri)
        {
            return new RTASessionManager(sessionManager ?? throw new ArgumentNullException(nameof(sessionManager)),
                                         transientConnection ?? throw new ArgumentNullException(nameof(transientConnection)),
                                         uri ?? throw new ArgumentNullException(nameof(uri)),
                                         webSocketUri);
        }

        public void SetAccessToken(string accessToken) => this.client.SetAccessToken(accessToken);

        public Task<ServiceInfo> GetServiceInfoAsync(CancellationToken cancellationToken = default) =>
            this.client.GetServiceInfoAsync(cancellationToken);

        public Task<SELNEVO.RTA.Model.Session> FindSessionAsync(string identity, SessionOptions sessionOptions = null, CancellationToken cancellationToken = default) =>
            this.client.FindSessionAsync(identity, sessionOptions, cancellationToken);

        public Task<SessionMetamodel> GetSessionMetamodelAsync(SessionOptions sessionOptions = null, CancellationToken cancellationToken = default) =>
            this.client.GetSessionMetamodelAsync(sessionOptions, cancellationToken);

        public Task<SessionsPage> QuerySessionsAsync(string filterQuery, string group, IList<PropertySort> sorts, int offset, int limit,
                                                     SessionOptions sessionOptions, CancellationToken cancellationToken = default) =>
            this.client.QuerySessionsAsync(filterQuery, group, sorts, offset, limit, sessionOptions, cancellationToken);

        public Task<IRTAClientSession> OpenSessionAsync(SessionKey sessionKey, string identity, CancellationToken cancellationToken = default) =>
            this.OpenSessionsAsync(sessionKey, identity, Array.Empty<string>(), cancellationToken);

        public async Task<IRTAClientSession> OpenSessionsAsync(SessionKey sessionKey, string identity, IReadOnlyList<string> associateIdentities,
                                                               CancellationToken cancellationToken = default)
        {
            if (identity == null)
            {
                throw new ArgumentNullException(nameof(identity));
            }

            // Associates are stored beside the session, each under the key its identity gives.
            await this.FetchAsync(identity, sessionKey, cancellationToken).ConfigureAwait(false);
            foreach (var associateIdentity in associateIdentities ?? Array.Empty<string>())
            {
                await this.FetchAsync(associateIdentity, KeyOf(associateIdentity), cancellationToken).ConfigureAwait(false);
            }

            return new RTAClientSession(this.sessionManager.Load(sessionKey, this.transientConnection.ConnectionString));
        }

        public void Dispose()
        {
            if (this.disposed)
            {
                return;
            }

            this.disposed = true;
            this.client.Dispose();
            this.storeLock.Dispose();
            try
            {
                // The fetched copies are this manager's own; a file still in use stays.
                File.Delete(this.transientConnection.FilePath);
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
        }

        /// <summary>A key that is the same for the same identity: the first 16 bytes of its SHA-1 hash.</summary>
        private static SessionKey KeyOf(string identity)
        {
            using (var sha1 = SHA1.Create())
            {
                var hash = sha1.ComputeHash(new UTF8Encoding(false).GetBytes(identity));
                var guidBytes = new byte[16];
                Array.Copy(hash, guidBytes, guidBytes.Length);
                return new SessionKey(new Guid(guidBytes));
            }
        }

        private async Task FetchAsync(string identity, SessionKey key, CancellationToken cancellationToken)
        {
            using (var data = await this.client.GetSessionDataAsync(identity, cancellationToken).ConfigureAwait(false)
                              ?? throw new RTAServerException(System.Net.HttpStatusCode.NotFound, $"The service has no session '{identity}'."))
            {
                // One import at a time into the shared store file.
                await this.storeLock.WaitAsync(cancellationToken).ConfigureAwait(false);
                try
                {
                    this.sessionManager.ImportSession(this.transientConnection.ConnectionString, data, key, null);
                }
                finally
                {
                    this.storeLock.Release();
                }
            }
        }
    }
}
