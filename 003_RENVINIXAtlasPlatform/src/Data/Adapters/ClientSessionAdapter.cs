/*
 * Wraps one client session behind the adapter interface; SetClientSession can replace the held
 * session at any time, and disposing the adapter disposes it.
 */
using RENVINIX.Atlas.Platform.Interfaces.Data.Adapters;
using MESL.SqlRace.Domain;
using System;

namespace RENVINIX.Atlas.Platform.Data.Adapters
{
    internal sealed class ClientSessionAdapter : IClientSessionAdapter, IDisposable
    {
        private IClientSession clientSession;

        public ClientSessionAdapter(IClientSession clientSession)
        {
            this.SetClientSession(clientSession);
        }

        public void SetClientSession(IClientSession clientSession)
        {
            this.clientSession = clientSession;
        }

        public IClientSession GetClientSession() => this.clientSession;

        /// <summary>
        /// Disposes only the session held at this moment, which is the one last passed to the
        /// constructor or to SetClientSession.
        /// </summary>
        public void Dispose()
        {
            this.clientSession.Dispose();
        }
    }
}
