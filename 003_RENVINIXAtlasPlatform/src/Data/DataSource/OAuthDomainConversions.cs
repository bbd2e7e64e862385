/*
 * Maps between the platform's service authorization types and the OAuth library's types: config
 * out to the library, and exceptions and access tokens back in.
 */
using RENVINIX.Atlas.Api.Data.DataSource;
using RENVINIX.OAuth;

namespace RENVINIX.Atlas.Platform.Data.DataSource
{
    internal static class OAuthDomainConversions
    {
        public static AuthorizationConfig ToAuthorizationConfig(this ServiceAuthorizationConfig serviceAuthConfig)
        {
            // Copies the five fields one to one; no values are checked or defaulted here.
            return new AuthorizationConfig
            {
                ClientId = serviceAuthConfig.ClientId,
                AuthorizeUri = serviceAuthConfig.AuthorizeUri,
                TokenUri = serviceAuthConfig.TokenUri,
                LogoutUri = serviceAuthConfig.LogoutUri,
                Scope = serviceAuthConfig.Scope,
            };
        }

        public static ServiceAuthorizationException ToServiceAuthorizationException(this AuthorizationException ex)
        {
            // Copies the message, the error value and the inner exception; the library exception
            // itself is not attached as the inner exception.
            return new ServiceAuthorizationException(ex.Message, ex.Error, ex.InnerException);
        }

        public static ServiceAccessToken ToServiceAccessToken(this OAuthAccessToken accessToken, ServiceAuthorizationConfig serviceAuthConfig)
        {
            // The resulting token keeps the service config it belongs to alongside the token
            // value, expiry, scope and refresh token.
            return new ServiceAccessToken(serviceAuthConfig, accessToken.Token, accessToken.Expires, accessToken.Scope, accessToken.RefreshToken);
        }
    }
}
