// Stands in for the outside library RENVINIX.OAuth (OAuthPkceClient): plain stand-in. No sign-in
// service can be reached, so it signs nobody in: it issues no token (Token is null), runs the
// probe without one so the caller still checks the service and builds its page, and hands back
// the empty token, which expires at once. Logout has no session to end.
namespace RENVINIX.OAuth
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    public sealed class OAuthPkceClient : IOAuthClient, IDisposable
    {
        public OAuthPkceClient(Uri redirectUri)
        {
            if (redirectUri == null)
            {
                throw new ArgumentNullException(nameof(redirectUri));
            }
        }

        public async Task<OAuthAccessToken> GetAccessTokenAsync(AuthorizationConfig config,
                                                                Func<string, string, CancellationToken, Task<PostLoginPrompt>> probe,
                                                                TimeSpan timeout,
                                                                CancellationToken cancellationToken = default)
        {
            if (config == null)
            {
                throw new ArgumentNullException(nameof(config));
            }

            using (var timeoutSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken))
            {
                timeoutSource.CancelAfter(timeout);
                try
                {
                    if (probe != null)
                    {
                        // The page the probe builds would be shown in the sign-in browser; there is none.
                        await probe(null, config.Scope, timeoutSource.Token).ConfigureAwait(false);
                    }
                }
                catch (OperationCanceledException ex) when (!cancellationToken.IsCancellationRequested)
                {
                    throw new AuthorizationException("The sign-in timed out.", "timeout", ex);
                }
            }

            return new OAuthAccessToken(null, DateTime.UtcNow, config.Scope, null);
        }

        public void RequestLogout(Uri logoutUri, string clientId)
        {
        }

        public void Dispose()
        {
        }
    }
}
