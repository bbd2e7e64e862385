// Stands in for the outside library RENVINIX.OAuth (IOAuthClient): plain stand-in.
namespace RENVINIX.OAuth
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Signs in. The probe gets the new access token and its scope, checks the service with it and
    /// builds the page shown after the sign-in.
    /// </summary>
    public interface IOAuthClient
    {
        Task<OAuthAccessToken> GetAccessTokenAsync(AuthorizationConfig config,
                                                   Func<string, string, CancellationToken, Task<PostLoginPrompt>> probe,
                                                   TimeSpan timeout,
                                                   CancellationToken cancellationToken = default);

        void RequestLogout(Uri logoutUri, string clientId);
    }
}
