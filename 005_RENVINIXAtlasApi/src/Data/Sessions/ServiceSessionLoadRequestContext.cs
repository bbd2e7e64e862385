using System;
using System.Collections.Generic;
using System.Collections.Immutable;

namespace RENVINIX.Atlas.Api.Data.Sessions
{
    /// <summary>
    /// Provides a session load request context type of Service.
    /// </summary>
    public sealed class ServiceSessionLoadRequestContext : ISessionLoadRequestContext
    {
        /// <summary>
        /// Initializes the context.
        /// </summary>
        /// <param name="uri">The address of the service.</param>
        /// <param name="optionalWebSocketUri">An optional web socket uri for the service.</param>
        /// <param name="identity">The identity of the session with the service.</param>
        public ServiceSessionLoadRequestContext(Uri uri, Uri optionalWebSocketUri, string identity)
         : this(uri, optionalWebSocketUri, identity, ImmutableList<string>.Empty)
        {
        }

        /// <summary>
        /// Initializes the context.
        /// </summary>
        /// <param name="uri">The address of the service.</param>
        /// <param name="optionalWebSocketUri">An optional web socket uri for the service.</param>
        /// <param name="identity">The identity of the session with the service.</param>
        /// <param name="associates">A <see cref="IEnumerable{T}"/> of Service identities of the associates.</param>
        public ServiceSessionLoadRequestContext(Uri uri, Uri optionalWebSocketUri, string identity, IEnumerable<string> associates)
        {
            // associates is checked first, so a null list throws before uri and identity are
            // looked at.
            if (associates == null)
            {
                throw new ArgumentNullException("associates");
            }
            // uri and identity are required and throw ArgumentNullException when null; the web
            // socket uri may be null.
            Uri = uri ?? throw new ArgumentNullException("uri");
            WebSocketUri = optionalWebSocketUri;
            Identity = identity ?? throw new ArgumentNullException ("identity");
            // ToImmutableList takes a snapshot, so later changes to the caller's collection do not
            // reach this context. The short constructor passes an empty list, meaning no
            // associates.
            AssociateIdentities = associates.ToImmutableList();
        }

        /// <summary>
        /// The Service ids of the associate sessions.
        /// </summary>
        public IReadOnlyList<string> AssociateIdentities { get; private set; }

        /// <summary>
        /// The identity of the session being fetched from the service.
        /// </summary>
        public string Identity { get; private set; }

        /// <summary>
        /// The address of the service.
        /// </summary>
        public Uri Uri { get; private set; }

        /// <summary>
        /// An optional web socket address of the service.
        /// </summary>
        public Uri WebSocketUri { get; private set; }
    }
}
