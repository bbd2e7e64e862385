// Part of the loopback stand-in for the remote session service (SELNEVO.RTA.API's server side):
// working replacement. Serves, on 127.0.0.1 only, the routes RTAProtocol lists, from the sessions
// an ISessionSource gives. It asks for no sign-in: a bearer token, if sent, is not checked.
namespace RTA.LoopbackService
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Net.Sockets;
    using System.Reflection;
    using System.Text;
    using System.Threading.Tasks;
    using Newtonsoft.Json;
    using SELNEVO.RTA.API;
    using SELNEVO.RTA.Model;
    using SELNEVO.RTA.Model.Filters;
    using SELNEVO.RTA.Model.Index;

    public sealed class LoopbackRtaService : IDisposable
    {
        private readonly ISessionSource source;
        private readonly HttpListener listener = new HttpListener();
        private Task serving;

        public LoopbackRtaService(ISessionSource source)
        {
            this.source = source ?? throw new ArgumentNullException(nameof(source));
        }

        /// <summary>The service URI, once started.</summary>
        public Uri BaseUri { get; private set; }

        /// <summary>Starts serving on 127.0.0.1 at the port given, or at a free port when it is 0.</summary>
        public Uri Start(int port = 0)
        {
            if (this.BaseUri != null)
            {
                throw new InvalidOperationException("The service is already started.");
            }

            if (port == 0)
            {
                port = FindFreePort();
            }

            this.BaseUri = new Uri($"http://127.0.0.1:{port.ToString(CultureInfo.InvariantCulture)}/");
            this.listener.Prefixes.Add(this.BaseUri.AbsoluteUri);
            this.listener.Start();
            this.serving = Task.Run(this.ServeAsync);
            return this.BaseUri;
        }

        public void Dispose()
        {
            if (this.listener.IsListening)
            {
                this.listener.Stop();
            }

            this.listener.Close();
            try
            {
                this.serving?.Wait(TimeSpan.FromSeconds(5));
            }
            catch (AggregateException)
            {
            }
        }

        private static int FindFreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private async Task ServeAsync()
        {
            while (this.listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await this.listener.GetContextAsync().ConfigureAwait(false);
                }
                catch (Exception ex) when (ex is HttpListenerException || ex is ObjectDisposedException || ex is InvalidOperationException)
                {
                    return;
                }

                _ = Task.Run(() => this.Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            var response = context.Response;
            try
            {
                if (context.Request.HttpMethod != "GET")
                {
                    WriteText(response, HttpStatusCode.MethodNotAllowed, "Only GET is served.");
                    return;
                }

                this.Route(context.Request, response);
            }
            catch (RequestException ex)
            {
                WriteText(response, ex.StatusCode, ex.Message);
            }
            catch (Exception ex)
            {
                WriteText(response, HttpStatusCode.InternalServerError, ex.Message);
            }
            finally
            {
                try
                {
                    response.Close();
                }
                catch (Exception)
                {
                    // The client went away; nothing is left to tell it.
                }
            }
        }

        private void Route(HttpListenerRequest request, HttpListenerResponse response)
        {
            var rawPath = request.RawUrl.Split('?')[0];
            var segments = rawPath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).Select(Uri.UnescapeDataString).ToArray();
            var route = string.Join("/", segments.Take(2));
            var query = request.QueryString;
            var types = SplitList(query["types"]);

            if (segments.Length == 2 && route == RTAProtocol.InfoRoute)
            {
                WriteJson(response, new ServiceInfo
                {
                    Label = "Loopback session service",
                    Description = this.source.Description,
                    ServerVersion = typeof(LoopbackRtaService).Assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion,
                });
            }
            else if (segments.Length == 2 && route == RTAProtocol.MetamodelRoute)
            {
                WriteJson(response, SessionQuery.BuildMetamodel(this.Sessions(types)));
            }
            else if (segments.Length == 2 && route == RTAProtocol.SessionsRoute)
            {
                WriteJson(response, this.QuerySessions(query["filter"], query["group"], query["sort"], query["offset"], query["limit"], types));
            }
            else if (segments.Length == 3 && route == RTAProtocol.SessionsRoute)
            {
                var session = this.Sessions(types).FirstOrDefault(s => s.Identity == segments[2])
                              ?? throw new RequestException(HttpStatusCode.NotFound, $"No session '{segments[2]}'.");
                WriteJson(response, session);
            }
            else if (segments.Length == 4 && route == RTAProtocol.SessionsRoute && segments[3] == RTAProtocol.DataSegment)
            {
                using (var data = this.source.OpenSessionData(segments[2])
                                  ?? throw new RequestException(HttpStatusCode.NotFound, $"No session '{segments[2]}'."))
                {
                    response.StatusCode = (int)HttpStatusCode.OK;
                    response.ContentType = "application/octet-stream";
                    data.CopyTo(response.OutputStream);
                }
            }
            else
            {
                throw new RequestException(HttpStatusCode.NotFound, $"No route '{rawPath}'.");
            }
        }

        private SessionsPage QuerySessions(string filter, string group, string sort, string offsetText, string limitText, IList<string> types)
        {
            IEnumerable<Session> sessions = this.Sessions(types);

            try
            {
                if (!string.IsNullOrEmpty(group))
                {
                    sessions = sessions.Where(s => string.Equals(s.Group, group, StringComparison.OrdinalIgnoreCase));
                }

                if (!string.IsNullOrEmpty(filter))
                {
                    var criterion = JsonConvert.DeserializeObject<FilterCriterion>(filter, RTAProtocol.JsonSettings);
                    sessions = sessions.Where(s => SessionQuery.IsMatch(s, criterion)).ToList();
                }

                var sorts = SplitList(sort).Select(PropertySort.Parse).ToList();
                sessions = SessionQuery.Sort(sessions, sorts);
                var offset = ParseCount(offsetText, "offset");
                var limit = ParseCount(limitText, "limit");
                sessions = sessions.Skip(offset);
                if (limit > 0)
                {
                    sessions = sessions.Take(limit);
                }

                return new SessionsPage { Sessions = sessions.ToList() };
            }
            catch (Exception ex) when (ex is JsonException || ex is ArgumentException)
            {
                throw new RequestException(HttpStatusCode.BadRequest, ex.Message);
            }
        }

        private IReadOnlyList<Session> Sessions(IList<string> types)
        {
            var sessions = this.source.ListSessions();
            return types.Count == 0 ? sessions : sessions.Where(s => types.Contains(s.Type, StringComparer.OrdinalIgnoreCase)).ToList();
        }

        private static int ParseCount(string text, string name)
        {
            if (string.IsNullOrEmpty(text))
            {
                return 0;
            }

            if (!int.TryParse(text, NumberStyles.None, CultureInfo.InvariantCulture, out var count))
            {
                throw new ArgumentException($"'{name}' must be a whole number that is not negative.");
            }

            return count;
        }

        private static IList<string> SplitList(string text)
        {
            return string.IsNullOrEmpty(text) ? new List<string>() : text.Split(',').Where(s => s.Length > 0).ToList();
        }

        private static void WriteJson(HttpListenerResponse response, object value)
        {
            var bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value, RTAProtocol.JsonSettings));
            response.StatusCode = (int)HttpStatusCode.OK;
            response.ContentType = "application/json; charset=utf-8";
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
        }

        private static void WriteText(HttpListenerResponse response, HttpStatusCode statusCode, string text)
        {
            try
            {
                var bytes = Encoding.UTF8.GetBytes(text ?? string.Empty);
                response.StatusCode = (int)statusCode;
                response.ContentType = "text/plain; charset=utf-8";
                response.ContentLength64 = bytes.Length;
                response.OutputStream.Write(bytes, 0, bytes.Length);
            }
            catch (Exception)
            {
                // Headers already went out or the client went away.
            }
        }

        private sealed class RequestException : Exception
        {
            public RequestException(HttpStatusCode statusCode, string message)
                : base(message)
            {
                this.StatusCode = statusCode;
            }

            public HttpStatusCode StatusCode { get; }
        }
    }
}
