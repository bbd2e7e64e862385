/*
 * Logs in to a service through OAuth and, while the login is still running, tests the new token
 * against the service to build the page the user sees afterwards. ServiceLoginAsync checks its
 * arguments and hands off to InternalServiceLoginAsync. That method asks the OAuth client for a
 * token and passes a callback that calls the service with the token, records the connection state
 * in a captured local and returns a prompt from one of two MakePrompt overloads. The result pairs
 * the converted token with that recorded state, and OAuth authorization errors are rethrown as the
 * domain's own exception type.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

using RENVINIX.Atlas.Api.Configuration;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Data.DataSource;
using RENVINIX.Atlas.Platform.Interfaces.Data.DataSource;
using RENVINIX.Atlas.Platform.Properties;

using RENVINIX.OAuth;

using SELNEVO.RTA.API;
using SELNEVO.RTA.Model;

namespace RENVINIX.Atlas.Platform.Data.DataSource
{
    internal sealed class OAuthServiceAuthorizationService : IServiceAuthorization
    {
        /// <summary>
        /// Inline CSS for the bordered box that holds the service details on success or the status
        /// line on an unrecognised server error.
        /// </summary>
        private const string InfoBoxMarkupStyle = "margin: 1ex 0; padding: 1ex 1em; border: 1px solid #cccccc; border-radius: 1ex";

        /// <summary>
        /// Time limit handed to GetAccessTokenAsync together with the probe callback.
        /// </summary>
        private static readonly TimeSpan LoginTimeout = TimeSpan.FromSeconds(60.0);

        private readonly ILogger logger;
        private readonly IOAuthClientProvider oauthClientProvider;

        public OAuthServiceAuthorizationService(ILogger logger, IOAuthClientProvider oauthClientProvider)
        {
            this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
            this.oauthClientProvider = oauthClientProvider ?? throw new ArgumentNullException(nameof(oauthClientProvider));
        }

        /// <summary>
        /// The checks run synchronously, so a null config throws at the call site rather than
        /// inside the returned task.
        /// </summary>
        public Task<(ServiceAccessToken, DataSourceConnectionState)> ServiceLoginAsync(ServiceConfig config, CancellationToken cancellationToken = default)
        {
            if (config == null) throw new ArgumentNullException(nameof(config));
            if (config.Authorization == null) throw new ArgumentNullException("config.Authorization");

            return InternalServiceLoginAsync(config, cancellationToken);
        }

        public void ServiceLogout(Uri logoutUri, string? clientId)
        {
            oauthClientProvider.OAuthClient.RequestLogout(logoutUri, clientId);
        }

        private async Task<(ServiceAccessToken, DataSourceConnectionState)> InternalServiceLoginAsync(ServiceConfig config, CancellationToken cancellationToken)
        {
            // Reads the provider's OAuthClient property on a thread-pool thread so any work behind
            // that getter doesn't block the caller.
            var oauthClient = await Task.Run(() => oauthClientProvider.OAuthClient, cancellationToken);

            // Set by the probe callback and returned with the token; if the callback never runs it
            // keeps its default value.
            var probeResult = default(DataSourceConnectionState);
            try
            {
                var authConfig = OAuthDomainConversions.ToAuthorizationConfig(config.Authorization);
                // The callback gets the freshly issued token before login completes and returns
                // the prompt to show the user, so the probe outcome shapes the post-login page.
                var token = await oauthClient.GetAccessTokenAsync(authConfig, async (probeAccessToken, probeScope, probeCancellationToken) =>
                {
                    try
                    {
                        var sw = Stopwatch.StartNew();

                        ServiceInfo serviceInfo;
                        // A new client per probe, disposed after its single service-info request.
                        using (var client = new HttpRTAClient(config.Uri))
                        {
                            client.SetAccessToken(probeAccessToken);

                            serviceInfo = await client.GetServiceInfoAsync(cancellationToken);
                        }

                        logger.Trace("Service probe ({0}) successful in {1}", config.Uri, sw.Elapsed);

                        probeResult = DataSourceConnectionState.Connected;
                        return MakePrompt(serviceInfo);
                    }
                    catch (Exception ex)
                    {
                        // Any probe failure is caught here and turned into a connection state and
                        // a failure prompt, so a service that can't be reached does not fail the
                        // token request itself.
                        probeResult = DataSourceConnectionStateConversions.ToDataSourceConnectionState(ex);
                        return MakePrompt(ex);
                    }
                }, LoginTimeout, cancellationToken);
                // The token is converted with the config's own authorization settings.
                return (OAuthDomainConversions.ToServiceAccessToken(token, config.Authorization), probeResult);
            }
            catch (AuthorizationException ex)
            {
                throw OAuthDomainConversions.ToServiceAuthorizationException(ex);
            }
        }

        /// <summary>
        /// Builds success markup: the resource header, then a box with one HTML-encoded paragraph
        /// for each of Label, Description and ServerVersion that is not null. With only Label set,
        /// the result is the header plus a box holding one larger-font paragraph.
        /// </summary>
        private static PostLoginPrompt MakePrompt(ServiceInfo serviceInfo)
        {
            var infoMarkup = new List<string>();
            if (serviceInfo.Label != null) infoMarkup.Add("<p style=\"font-size: larger\">" + HttpUtility.HtmlEncode(serviceInfo.Label) + "</p>");
            if (serviceInfo.Description != null) infoMarkup.Add("<p>" + HttpUtility.HtmlEncode(serviceInfo.Description) + "</p>");
            if (serviceInfo.ServerVersion != null) infoMarkup.Add("<p><code>" + HttpUtility.HtmlEncode(serviceInfo.ServerVersion) + "</code></p>");

            var sb = new StringBuilder();
            sb.Append(PlatformResources.OAuthLoginSuccessMarkup);
            // When none of the three fields is set, the box is left out and only the header
            // remains.
            if (infoMarkup.Count > 0)
            {
                sb.Append($"<div style=\"{InfoBoxMarkupStyle}\">");
                foreach (var line in infoMarkup)
                {
                    sb.Append(line);
                }
                sb.Append("</div>");
            }
            return new PostLoginPrompt() { Status = PostLoginStatus.Success, Markup = sb.ToString() };
        }

        /// <summary>
        /// Picks status and text by exception type. Server errors give FailureMarkup with text for
        /// 401, 403 or any other status. Network errors give FailureFixConnectionSettings. Any
        /// other exception gives FailureMarkup with generic text.
        /// </summary>
        private static PostLoginPrompt MakePrompt(Exception ex)
        {
            PostLoginStatus status;
            var messageMarkup = new StringBuilder();
            if (ex is RTAServerException rTAServerException)
            {
                status = PostLoginStatus.FailureMarkup;
                switch (rTAServerException.StatusCode)
                {
                    case System.Net.HttpStatusCode.Unauthorized:
                        messageMarkup.Append(PlatformResources.OAuthUnauthorizedStatusMarkup1);
                        messageMarkup.Append(PlatformResources.OAuthUnauthorizedStatusMarkup2);
                        break;
                    case System.Net.HttpStatusCode.Forbidden:
                        messageMarkup.Append(PlatformResources.OAuthForbiddenStatusMarkup1);
                        messageMarkup.Append(PlatformResources.OAuthForbiddenStatusMarkup2);
                        break;
                    default:
                        messageMarkup.Append(PlatformResources.OAuthOtherStatusMarkup1);
                        messageMarkup.Append(PlatformResources.OAuthOtherStatusMarkup2);
                        // Only unrecognised statuses show the numeric code and the encoded server
                        // message, such as "500 " followed by the message, in a preformatted box.
                        messageMarkup.Append($"<div style=\"{InfoBoxMarkupStyle}\"><pre>{(int)rTAServerException.StatusCode} {HttpUtility.HtmlEncode(rTAServerException.Message)}</pre></div>");
                        break;
                }
            }
            else if (ex is RTANetworkException)
            {
                status = PostLoginStatus.FailureFixConnectionSettings;
                messageMarkup.Append(PlatformResources.OAuthNetworkExceptionMarkup1);
                messageMarkup.Append(PlatformResources.OAuthNetworkExceptionMarkup2);
            }
            else
            {
                status = PostLoginStatus.FailureMarkup;
                messageMarkup.Append(PlatformResources.OAuthExceptionMarkup1);
                messageMarkup.Append(PlatformResources.OAuthExceptionMarkup2);
            }
            return new PostLoginPrompt() { Status = status, Markup = messageMarkup.ToString() };
        }
    }
}
