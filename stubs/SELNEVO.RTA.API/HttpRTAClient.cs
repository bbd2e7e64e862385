// Stands in for the outside library SELNEVO.RTA.API (HttpRTAClient): working replacement, an
// HttpClient to the service URI it is given.
namespace SELNEVO.RTA.API
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Threading;
    using System.Threading.Tasks;
    using Newtonsoft.Json;
    using SELNEVO.RTA.Model;
    using SELNEVO.RTA.Model.Index;

    /// <summary>
    /// Calls the remote session service. Failures come as RTANetworkException (not reached),
    /// RTAServerException (failure status) or RTADataException (unreadable answer).
    /// </summary>
    public sealed class HttpRTAClient : IDisposable
    {
        private readonly HttpClient httpClient;
        private volatile string accessToken;

        public HttpRTAClient(Uri serviceUri)
        {
            if (serviceUri == null)
            {
                throw new ArgumentNullException(nameof(serviceUri));
            }

            // Routes are relative, so the base needs its trailing slash to keep its own path.
            var baseUri = serviceUri.AbsoluteUri.EndsWith("/", StringComparison.Ordinal) ? serviceUri : new Uri(serviceUri.AbsoluteUri + "/");
            this.httpClient = new HttpClient { BaseAddress = baseUri };
        }

        /// <summary>Sends the token as a bearer token from now on; null sends none.</summary>
        public void SetAccessToken(string accessToken)
        {
            // Kept here and put on each request, so a request already under way keeps its token.
            this.accessToken = accessToken;
        }

        public Task<ServiceInfo> GetServiceInfoAsync(CancellationToken cancellationToken = default)
        {
            return this.GetJsonAsync<ServiceInfo>(RTAProtocol.InfoRoute, false, cancellationToken);
        }

        public Task<SessionsPage> QuerySessionsAsync(string filterQuery, string group, IList<PropertySort> sorts, int offset, int limit,
                                                     SessionOptions sessionOptions, CancellationToken cancellationToken = default)
        {
            var query = new List<KeyValuePair<string, string>>();
            AddParameter(query, "filter", filterQuery);
            AddParameter(query, "group", group);
            if (sorts != null && sorts.Count > 0)
            {
                AddParameter(query, "sort", string.Join(",", sorts.Select(s => s.ToString())));
            }

            AddParameter(query, "offset", offset.ToString(System.Globalization.CultureInfo.InvariantCulture));
            AddParameter(query, "limit", limit.ToString(System.Globalization.CultureInfo.InvariantCulture));
            AddTypes(query, sessionOptions);
            return this.GetJsonAsync<SessionsPage>(RTAProtocol.SessionsRoute + ToQueryString(query), false, cancellationToken);
        }

        /// <summary>The session with this identity, or null when the service has none.</summary>
        public Task<Session> FindSessionAsync(string identity, SessionOptions sessionOptions = null, CancellationToken cancellationToken = default)
        {
            var query = new List<KeyValuePair<string, string>>();
            AddTypes(query, sessionOptions);
            return this.GetJsonAsync<Session>(SessionRoute(identity) + ToQueryString(query), true, cancellationToken);
        }

        public Task<SessionMetamodel> GetSessionMetamodelAsync(SessionOptions sessionOptions = null, CancellationToken cancellationToken = default)
        {
            var query = new List<KeyValuePair<string, string>>();
            AddTypes(query, sessionOptions);
            return this.GetJsonAsync<SessionMetamodel>(RTAProtocol.MetamodelRoute + ToQueryString(query), false, cancellationToken);
        }

        /// <summary>
        /// The session's data as the session-data library exports it, read whole into memory; null
        /// when the service has no such session.
        /// </summary>
        public async Task<Stream> GetSessionDataAsync(string identity, CancellationToken cancellationToken = default)
        {
            using (var response = await this.SendAsync(SessionRoute(identity) + "/" + RTAProtocol.DataSegment, cancellationToken).ConfigureAwait(false))
            {
                if (response.StatusCode == HttpStatusCode.NotFound)
                {
                    return null;
                }

                await EnsureSuccessAsync(response).ConfigureAwait(false);
                var data = new MemoryStream();
                await response.Content.CopyToAsync(data, cancellationToken).ConfigureAwait(false);
                data.Position = 0;
                return data;
            }
        }

        public void Dispose()
        {
            this.httpClient.Dispose();
        }

        private static string SessionRoute(string identity)
        {
            if (identity == null)
            {
                throw new ArgumentNullException(nameof(identity));
            }

            return RTAProtocol.SessionsRoute + "/" + Uri.EscapeDataString(identity);
        }

        private static void AddTypes(List<KeyValuePair<string, string>> query, SessionOptions sessionOptions)
        {
            if (sessionOptions?.Types != null && sessionOptions.Types.Count > 0)
            {
                AddParameter(query, "types", string.Join(",", sessionOptions.Types));
            }
        }

        private static void AddParameter(List<KeyValuePair<string, string>> query, string name, string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                query.Add(new KeyValuePair<string, string>(name, value));
            }
        }

        private static string ToQueryString(List<KeyValuePair<string, string>> query)
        {
            return query.Count == 0 ? string.Empty : "?" + string.Join("&", query.Select(p => p.Key + "=" + Uri.EscapeDataString(p.Value)));
        }

        private static async Task EnsureSuccessAsync(HttpResponseMessage response)
        {
            if (response.IsSuccessStatusCode)
            {
                return;
            }

            var text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            throw new RTAServerException(response.StatusCode, string.IsNullOrWhiteSpace(text) ? response.ReasonPhrase : text.Trim());
        }

        private async Task<HttpResponseMessage> SendAsync(string route, CancellationToken cancellationToken)
        {
            try
            {
                using (var request = new HttpRequestMessage(HttpMethod.Get, route))
                {
                    var token = this.accessToken;
                    if (!string.IsNullOrEmpty(token))
                    {
                        request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
                    }

                    return await this.httpClient.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false);
                }
            }
            catch (HttpRequestException ex)
            {
                throw new RTANetworkException($"The service at {this.httpClient.BaseAddress} could not be reached: {ex.Message}", ex);
            }
            catch (TaskCanceledException ex) when (!cancellationToken.IsCancellationRequested)
            {
                throw new RTANetworkException($"The service at {this.httpClient.BaseAddress} did not answer in time.", ex);
            }
        }

        private async Task<T> GetJsonAsync<T>(string route, bool nullWhenNotFound, CancellationToken cancellationToken)
            where T : class
        {
            using (var response = await this.SendAsync(route, cancellationToken).ConfigureAwait(false))
            {
                if (nullWhenNotFound && response.StatusCode == HttpStatusCode.NotFound)
                {
                    return null;
                }

                await EnsureSuccessAsync(response).ConfigureAwait(false);
                var text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                try
                {
                    return JsonConvert.DeserializeObject<T>(text, RTAProtocol.JsonSettings)
                           ?? throw new RTADataException($"The service answered {route} with no content.");
                }
                catch (JsonException ex)
                {
                    throw new RTADataException($"The service's answer to {route} is not readable: {ex.Message}", ex);
                }
            }
        }
    }
}
