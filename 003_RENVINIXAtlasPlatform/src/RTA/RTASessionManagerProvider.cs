/*
 * Caches one RTA session manager per pair of service URI and optional WebSocket URI. All of them
 * are opened over a single lazily created SQL Race session manager. Lookups use a concurrent
 * dictionary, so simultaneous callers with the same key end up sharing one instance. Disposing the
 * provider disposes every cached manager.
 */
using RENVINIX.Atlas.Api.Core.System;
using MESL.SqlRace.Domain;
using PRIDETIX.SqlRace.RTA;
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace RENVINIX.Atlas.Platform.RTA
{
    internal sealed class RTASessionManagerProvider : DisposableBase, IRTASessionManagerProvider
    {
        private readonly Lazy<SessionManager> lazySessionManager;
        private readonly ConcurrentDictionary<SessionManagerKey, IRTASessionManager> managers = new();

        public RTASessionManagerProvider()
        {
            // ExecutionAndPublication makes sure the underlying session manager is created only
            // once, even when the first requests arrive concurrently.
            lazySessionManager = new(SessionManager.CreateSessionManager, LazyThreadSafetyMode.ExecutionAndPublication);
        }

        public IRTASessionManager GetSessionManager(Uri uri, Uri optionalWebSocketUri)
        {
            var key = new SessionManagerKey(uri, optionalWebSocketUri);
            // Fast path: a manager that has already been opened is reused without opening a new
            // connection.
            if (managers.TryGetValue(key, out var sessionManager))
            {
                return sessionManager;
            }

            sessionManager = RTASessionManager.Open(lazySessionManager.Value, TransientConnectionInformation.Create(), uri, optionalWebSocketUri);
            // Two callers can both miss the lookup and each open a manager. Only the first TryAdd
            // wins.
            if (managers.TryAdd(key, sessionManager))
            {
                return sessionManager;
            }
            else
            {
                // The losing caller disposes the manager it just opened and returns the stored
                // one, so no extra connection stays open.
                sessionManager.Dispose();
                return managers[key];
            }
        }

        protected override void OnDisposeManagedResources()
        {
            foreach (var value in managers.Values)
            {
                value.Dispose();
            }
        }

        /// <summary>
        /// Gives the URI pair value equality, so keys built from equal URIs find the same
        /// dictionary entry.
        /// </summary>
        private sealed class SessionManagerKey
        {
            private readonly Uri uri;
            private readonly Uri webSocketUri;

            public SessionManagerKey(Uri uri, Uri webSocketUri)
            {
                this.uri = uri;
                this.webSocketUri = webSocketUri;
            }

            public override bool Equals(object obj)
            {
                // The class does not overload ==, so this is a reference check that short-circuits
                // when the same instance is compared.
                var result = this == obj;
                if (!result && obj is SessionManagerKey key)
                {
                    result = this.Equals(key);
                }

                return result;
            }

            public override int GetHashCode()
            {
                unchecked
                {
                    // A null URI contributes 0. Multiplying by 397 keeps (a, b) and (b, a) from
                    // usually hashing to the same value.
                    return ((uri != null ? uri.GetHashCode() : 0) * 397) ^ (webSocketUri != null ? webSocketUri.GetHashCode() : 0);
                }
            }

            private bool Equals(SessionManagerKey other)
            {
                return object.Equals(uri, other.uri) && object.Equals(webSocketUri, other.webSocketUri);
            }
        }
    }
}
