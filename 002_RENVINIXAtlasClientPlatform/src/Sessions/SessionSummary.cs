/*
 * Exposes an Atlas API session summary through the client ISessionSummary by forwarding each
 * property. The API's Properties dictionary is surfaced as Items, and LapCount reads the Laps
 * collection's count on every access.
 */
using System.Collections.Generic;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Client.Platform.Sessions
{
    internal sealed class SessionSummary : ISessionSummary
    {
        public SessionSummary(Api.Data.Sessions.ISessionSummary sessionSummary)
        {
            this.sessionSummary = sessionSummary;
        }

        public string ConnectionString => this.sessionSummary.ConnectionString;

        public long EndTime => this.sessionSummary.EndTime;

        public string FileSessionPath => this.sessionSummary.FileSessionPath;

        public string Identifier => this.sessionSummary.Identifier;

        /// <summary>
        /// Callers receive the Properties object itself rather than a copy made here, so changes
        /// made through Items act on that same dictionary.
        /// </summary>
        public IDictionary<string, object> Items => this.sessionSummary.Properties;

        public SessionKey Key => this.sessionSummary.Key;

        public int LapCount => this.sessionSummary.Laps.Count;

        public string SessionType => this.sessionSummary.SessionType;

        public long StartTime => this.sessionSummary.StartTime;

        private readonly Api.Data.Sessions.ISessionSummary sessionSummary;
    }
}
