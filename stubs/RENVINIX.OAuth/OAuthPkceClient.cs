// Stands in for the outside library RENVINIX.OAuth (OAuthPkceClient): plain stand-in. No sign-in
// service can be reached, so it signs the local user in itself: it issues a new random access
// token for the scope asked for (an empty scope when none is), valid for an hour, runs the probe
// with it so the caller checks the service and builds its page, and hands the token back. Logout
// has no session to end.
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

            var token = new OAuthAccessToken(Convert.ToBase64String(System.Security.Cryptography.RandomNumberGenerator.GetBytes(32)), DateTime.UtcNow.AddHours(1), config.Scope ?? string.Empty, null);
            using (var timeoutSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken))
            {
                timeoutSource.CancelAfter(timeout);
                try
                {
                    if (probe != null)
                    {
                        // The page the probe builds would be shown in the sign-in browser; there is none.
                        await probe(token.Token, config.Scope, timeoutSource.Token).ConfigureAwait(false);
                    }
                }
                catch (OperationCanceledException ex) when (!cancellationToken.IsCancellationRequested)
                {
                    throw new AuthorizationException("The sign-in timed out.", "timeout", ex);
                }
            }

            return token;
        }

        public void RequestLogout(Uri logoutUri, string clientId)
        {
        }

        public void Dispose()
        {
        }
    }
}
