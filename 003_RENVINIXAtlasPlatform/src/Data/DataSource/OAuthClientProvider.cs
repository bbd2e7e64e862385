/*
 * Builds and owns the OAuth PKCE client used for service sign-in, pointing its local redirect
 * listener at the authorization port from the service connection settings, and disposes that
 * client with itself.
 */
using RENVINIX.Atlas.Platform.Data.DataSource;
using RENVINIX.Atlas.Platform.Interfaces.Data.DataSource;
using RENVINIX.OAuth;
using System;

namespace RENVINIX.Atlas.Platform.Data.DataSource
{
    internal sealed class OAuthClientProvider : IOAuthClientProvider, IDisposable
    {
        private readonly OAuthPkceClient oauthClient;

        public OAuthClientProvider(IServiceConnectionsSettingsProvider settingsProvider)
        {
            if (settingsProvider == null)
            {
                throw new ArgumentNullException(nameof(settingsProvider));
            }

            var port = settingsProvider.GetAuthorizationPort();
            var uri = new Uri($"http://localhost:{port}/");
            oauthClient = new OAuthPkceClient(uri);
        }

        public IOAuthClient OAuthClient => oauthClient;

        public void Dispose()
        {
            // The provider owns the client it created, so disposing the provider releases the
            // client too.
            oauthClient.Dispose();
        }
    }
}
