/*
 * Validates and holds the client id, endpoints and optional scope used for authorization,
 * rejecting relative or non-https endpoints at construction and comparing configs by value.
 */
using System;

namespace RENVINIX.Atlas.Api.Data.DataSource
{
    public sealed class ServiceAuthorizationConfig
    {
        /// <summary>
        /// Null checks run first, so the later checks can read properties of authorizeUri and
        /// tokenUri; logoutUri and scope may be null.
        /// </summary>
        public ServiceAuthorizationConfig(string clientId, Uri authorizeUri, Uri tokenUri, Uri logoutUri = null, string scope = null)
        {
            ClientId = clientId ?? throw new ArgumentNullException(nameof(clientId));
            AuthorizeUri = authorizeUri ?? throw new ArgumentNullException(nameof(authorizeUri));
            TokenUri = tokenUri ?? throw new ArgumentNullException(nameof(tokenUri));
            LogoutUri = logoutUri;
            // Scope is kept as given, with no validation.
            Scope = scope;

            // IsAbsoluteUri is tested before Scheme because Uri.Scheme throws
            // InvalidOperationException on a relative URI.
            if (!authorizeUri.IsAbsoluteUri)
            {
                throw new ArgumentException("URI must be absolute", nameof(authorizeUri));
            }

            if (authorizeUri.Scheme != "https")
            {
                throw new ArgumentException("URI must be https://", nameof(authorizeUri));
            }

            if (!tokenUri.IsAbsoluteUri)
            {
                throw new ArgumentException("URI must be absolute", nameof(tokenUri));
            }

            if (tokenUri.Scheme != "https")
            {
                throw new ArgumentException("URI must be https://", nameof(tokenUri));
            }

            // The logout endpoint is optional and is held to the same absolute and https rules
            // only when given.
            if (logoutUri != null)
            {
                if (!logoutUri.IsAbsoluteUri)
                {
                    throw new ArgumentException("URI must be absolute", nameof(logoutUri));
                }

                if (logoutUri.Scheme != "https")
                {
                    throw new ArgumentException("URI must be https://", nameof(logoutUri));
                }
            }
        }

        /// <summary>
        /// Must be non-null but may be empty; no format check is made.
        /// </summary>
        public string ClientId { get; }

        /// <summary>
        /// The authorization endpoint that web browser will navigate to.
        /// <remarks><c>https://example.com/oauth2/authorize</c></remarks>
        /// </summary>
        public Uri AuthorizeUri { get; }

        /// <summary>
        /// The token endpoint that this service will use authenticate your app against.
        /// <remarks><c>https://example.com/oauth2/token</c></remarks>
        /// </summary>
        public Uri TokenUri { get; }

        /// <summary>
        /// The logout endpoint for this service.
        /// </summary>
        public Uri LogoutUri { get; }

        /// <summary>
        /// The scope to request from the authentication service.
        /// </summary>
        public string Scope { get; }

        #region Object overrides

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            return obj is ServiceAuthorizationConfig config && Equals(config);
        }

        public override int GetHashCode()
        {
            // Nullable members hash to 0 when null, mirroring Equals, so equal configs hash the
            // same; unchecked lets the arithmetic wrap.
            unchecked
            {
                var hashCode = ClientId.GetHashCode();
                hashCode = (hashCode * 397) ^ AuthorizeUri.GetHashCode();
                hashCode = (hashCode * 397) ^ TokenUri.GetHashCode();
                hashCode = (hashCode * 397) ^ (LogoutUri != null ? LogoutUri.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (Scope != null ? Scope.GetHashCode() : 0);
                return hashCode;
            }
        }

        #endregion

        private bool Equals(ServiceAuthorizationConfig other)
        {
            // The static object.Equals handles a null LogoutUri on either side; ClientId and Scope
            // compare ordinally with ==.
            return ClientId == other.ClientId
                   && AuthorizeUri.Equals(other.AuthorizeUri)
                   && TokenUri.Equals(other.TokenUri)
                   && Equals(LogoutUri, other.LogoutUri)
                   && Scope == other.Scope;
        }
    }
}
