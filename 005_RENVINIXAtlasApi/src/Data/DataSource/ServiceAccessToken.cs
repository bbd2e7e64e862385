/*
 * Holds one issued access token with its authorization config, expiry, scope and optional refresh
 * token, and compares tokens by value over all five.
 */
using System;

namespace RENVINIX.Atlas.Api.Data.DataSource
{
    public sealed class ServiceAccessToken
    {
        /// <summary>
        /// Config, token and scope are required and throw ArgumentNullException when null; expires
        /// is stored as given without any check.
        /// </summary>
        public ServiceAccessToken(ServiceAuthorizationConfig config, string token, DateTime expires, string scope, string refreshToken = null)
        {
            Config = config ?? throw new ArgumentNullException(nameof(config));
            Token = token ?? throw new ArgumentNullException(nameof(token));
            Expires = expires;
            Scope = scope ?? throw new ArgumentNullException(nameof(scope));
            RefreshToken = refreshToken; // not all oauth2 providers support refresh tokens.
        }

        public ServiceAuthorizationConfig Config { get; }

        /// <summary>
        /// The actual token returned from the authorization endpoint.
        /// </summary>
        public string Token { get; }

        /// <summary>
        /// The time the token expires.
        /// </summary>
        public DateTime Expires { get; }

        /// <summary>
        /// The scope of this token.
        /// </summary>
        public string Scope { get; }

        public string RefreshToken { get; }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // Null or an object of another type fails the type pattern and yields false.
            return obj is ServiceAccessToken token && Equals(token);
        }

        public override int GetHashCode()
        {
            // unchecked lets the multiply-and-xor steps wrap on overflow; a null refresh token
            // contributes 0, matching Equals where two nulls compare equal.
            unchecked
            {
                var hashCode = Config.GetHashCode();
                hashCode = (hashCode * 397) ^ Token.GetHashCode();
                hashCode = (hashCode * 397) ^ Expires.GetHashCode();
                hashCode = (hashCode * 397) ^ Scope.GetHashCode();
                hashCode = (hashCode * 397) ^ (RefreshToken != null ? RefreshToken.GetHashCode() : 0);
                return hashCode;
            }
        }

        private bool Equals(ServiceAccessToken other)
        {
            // Strings compare ordinally with ==, the config by its own value Equals, and
            // DateTime.Equals compares ticks only, so values with equal ticks but a different Kind
            // still match.
            return Config.Equals(other.Config) &&
                   Token == other.Token &&
                   Expires.Equals(other.Expires) &&
                   Scope == other.Scope &&
                   RefreshToken == other.RefreshToken;
        }
    }
}
