/*
 * Validates and holds a service's base address, optional WebSocket address and optional
 * authorization config, with value equality over the three.
 */
using System;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Api.Data.DataSource
{
    public sealed class ServiceConfig
    {
        public ServiceConfig(Uri uri, Uri webSocketUri = null, ServiceAuthorizationConfig authorization = null)
        {
            // uri is required; the WebSocket address and authorization may be null.
            Uri = uri ?? throw new ArgumentNullException(nameof(uri));
            WebSocketUri = webSocketUri;
            Authorization = authorization;

            // Absoluteness is checked first since reading Scheme on a relative Uri throws.
            if (!uri.IsAbsoluteUri)
            {
                throw new ArgumentException("URI must be absolute", nameof(uri));
            }

            // Both plain and secure HTTP are accepted here, unlike the https-only endpoints of
            // ServiceAuthorizationConfig.
            if (uri.Scheme != "http" && uri.Scheme != "https")
            {
                throw new ArgumentException("URI must be http:// or https://", nameof(uri));
            }

            // A WebSocket address is validated only when supplied and must use ws or wss.
            if (webSocketUri != null)
            {
                if (!webSocketUri.IsAbsoluteUri)
                {
                    throw new ArgumentException("URI must be absolute", nameof(webSocketUri));
                }

                if (webSocketUri.Scheme != "ws" && webSocketUri.Scheme != "wss")
                {
                    throw new ArgumentException("URI must be ws:// or wss://", nameof(uri));
                }
            }
        }
        /// <summary>
        /// The uri where the service resides.
        /// </summary>
        public Uri Uri { get; }

        public Uri WebSocketUri { get; }

        public ServiceAuthorizationConfig Authorization { get; }

        #region Object overrides

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            return obj is ServiceConfig config && Equals(config);
        }

        public override int GetHashCode()
        {
            // A missing WebSocket address or authorization contributes 0, so configs that are
            // Equals also share a hash code.
            unchecked
            {
                var hashCode = Uri.GetHashCode();
                hashCode = (hashCode * 397) ^ (WebSocketUri != null ? WebSocketUri.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (Authorization != null ? Authorization.GetHashCode() : 0);
                return hashCode;
            }
        }

        #endregion

        private bool Equals(ServiceConfig other)
        {
            // Static Equals tolerates nulls, and Authorization is compared through
            // ServiceAuthorizationConfig's value Equals rather than by reference.
            return Uri.Equals(other.Uri)
                   && Equals(WebSocketUri, other.WebSocketUri)
                   && Equals(Authorization, other.Authorization);
        }
    }
}
