/*
 * Builds a snapshot of a SQL Race session summary for the Atlas API. The constructor copies keys,
 * times, state, associates, laps and data items into properties, while GetConnectionString,
 * RemoveValue and AddOrUpdateProperty still act on the wrapped summary. Properties is filled first
 * with a derived "Fastest Lap" entry and then with every session data item, so a data item of that
 * name replaces the derived one. Later edits made through RemoveValue or AddOrUpdateProperty
 * change the wrapped summary's items but not Properties.
 */
using RENVINIX.Atlas.Api.Data;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Extensions;
using RENVINIX.Atlas.Platform.Interfaces.Data.Sessions;
using SELNEVO.Core;
using MESL.SqlRace.Domain;
using ISessionSummary = MESL.SqlRace.Domain.ISessionSummary;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RENVINIX.Atlas.Platform.Data.Adapters
{
    internal sealed class SessionSummaryAdapter : ISessionSummaryAdapter
    {
        public SessionSummaryAdapter(ISessionSummary sessionSummary)
        {
            // Created before the sync calls because SyncLaps writes into it. Keys compare
            // ordinally and ignore case, so "speed" and "Speed" share one entry.
            this.Properties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            this.SessionSummary = sessionSummary;
            this.SyncBaseSessionSummaryDetails(sessionSummary);
            this.ConnectionString = sessionSummary.GetConnectionString();
            this.FileSessionPath = sessionSummary.FileSessionPath;
            // Fills AssociateKeys and ExtendedAssociates; ExtendedAssociates stays null when the
            // summary has none.
            this.SyncWithSessionSummary(sessionSummary);
            this.Key = sessionSummary.Key;
            this.Identifier = sessionSummary.Identifier;
            this.StartTime = sessionSummary.StartTime;
            this.EndTime = sessionSummary.EndTime;
            this.SessionType = sessionSummary.SessionType;
            this.State = sessionSummary.State.ToAtlasSessionState();
            this.StateText = sessionSummary.State.ToString();
            this.TimeOfRecording = sessionSummary.TimeOfRecording;
            this.VersionUsedToRecord = sessionSummary.VersionUsedToRecord;
            // Counts every lap in the summary, including laps with no positive lap time, so this
            // can be non-zero while Laps is empty.
            this.LapCount = sessionSummary.Laps?.Count ?? 0;

            if (sessionSummary.Items != null)
            {
                foreach (var item in sessionSummary.Items)
                {
                    // Uses indexer assignment, so a later item with the same name, ignoring case,
                    // overwrites an earlier one.
                    this.Properties[item.Name] = item.Value;
                }
            }
        }

        public IReadOnlyList<SessionKey> AssociateKeys { get; private set; }

        public string ConnectionString { get; }

        public long EndTime { get; }

        public IReadOnlyList<IExtendedAssociateDetail> ExtendedAssociates { get; private set; }

        public string FileSessionPath { get; }

        public string Identifier { get; set; }

        public SessionKey Key { get; set; }

        public int LapCount { get; }

        public IReadOnlyList<ILap> Laps { get; private set; } = new List<ILap>().AsReadOnly();

        public IDictionary<string, object> Properties { get; }

        public ISessionSummary SessionSummary { get; }

        public string SessionType { get; }

        public long StartTime { get; }

        public Api.Data.Sessions.SessionState State { get; }

        public string StateText { get; }

        public DateTime TimeOfRecording { get; }

        public string VersionUsedToRecord { get; }

        public string GetConnectionString()
        {
            // A recording session is asked for its connection string on every call. Any other
            // state, or a summary that is not the concrete SessionSummary type, returns the value
            // captured in the constructor.
            if (this.SessionSummary.State == MESL.SqlRace.Domain.SessionState.Recording && this.SessionSummary is SessionSummary recordingSummary)
            {
                return recordingSummary.GetConnectionString();
            }

            return this.ConnectionString;
        }

        public bool RemoveValue(string propertyName)
        {
            // The name match here is exact and case-sensitive, unlike the Properties dictionary,
            // and only the first matching item is removed.
            var prop = this.SessionSummary.Items.FirstOrDefault(x => x.Name == propertyName);

            if (prop == null)
            {
                return false;
            }

            if (!this.SessionSummary.Items.Remove(prop))
            {
                return false;
            }

            return true;
        }

        public void AddOrUpdateProperty(string propertyName, object propertyValue)
        {
            SessionDataItem prop = null;
            // Booleans, dates, doubles and byte arrays keep their type. Long, int and short are
            // widened to a 64-bit integer, so int 7 becomes 7L. Anything else, such as a float or
            // decimal, is stored as its ToString text, and null is stored as an empty string.
            switch (propertyValue)
            {
                case bool _:
                    prop = new SessionDataItem(propertyName, (bool)propertyValue);
                    break;
                case DateTime _:
                    prop = new SessionDataItem(propertyName, (DateTime)propertyValue);
                    break;
                case double _:
                    prop = new SessionDataItem(propertyName, (double)propertyValue);
                    break;
                case long _:
                case int _:
                case short _:
                    prop = new SessionDataItem(propertyName, Convert.ToInt64(propertyValue));
                    break;
                case byte[] _:
                    prop = new SessionDataItem(propertyName, (byte[])propertyValue);
                    break;
                default:
                    prop = new SessionDataItem(propertyName, propertyValue == null ? string.Empty : propertyValue.ToString());
                    break;
            }

            this.SessionSummary.AddOrUpdateSessionDataItem(prop);
        }

        private void SyncBaseSessionSummaryDetails(ISessionSummary sessionSummary)
        {
            this.Key = sessionSummary.Key;
            this.Identifier = sessionSummary.Identifier;

            this.SyncLaps(sessionSummary);
        }

        private void SyncExtendedAssociates(ISessionSummary summary)
        {
            if (summary.ExtendedAssociates == null)
            {
                return;
            }

            var extendedAssociates = new List<IExtendedAssociateDetail>(summary.ExtendedAssociates.Count);
            foreach (var associate in summary.ExtendedAssociates)
            {
                extendedAssociates.Add(new ExtendedAssociateAdapter(associate));
            }

            this.ExtendedAssociates = extendedAssociates.AsReadOnly();
        }

        private void SyncLaps(ISessionSummary summary)
        {
            // Laps without a positive lap time, including null ones, are left out when choosing
            // the fastest lap. If none remain, the method returns and Laps keeps its empty
            // default.
            var validLaps = summary.Laps?.Where(s => s.LapTime > 0).ToList();

            if (validLaps == null || !validLaps.Any())
            {
                return;
            }

            // The fastest lap is the shortest lap time among valid laps marked to count for
            // fastest lap. When no lap is marked, no "Fastest Lap" entry is written.
            var fastestLap = validLaps.Where(l => l.CountForFastestLap).OrderBy(l => l.LapTime).FirstOrDefault();

            if (fastestLap != null)
            {
                if (fastestLap.LapTime != null)
                {
                    this.Properties["Fastest Lap"] = $"{fastestLap.LapTime.GetValueOrDefault().ToDateTime(DateTime.MinValue):mm:ss.fff}f";
                }
            }

            // Once at least one valid lap exists, every lap in the summary, valid or not, is
            // wrapped and exposed through Laps.
            var laps = new List<ILap>(summary.Laps.Select(sl => new Lap(new LapAdapter(sl))));

            this.Laps = laps.AsReadOnly();
        }

        private void SyncWithSessionSummary(ISessionSummary summary)
        {
            this.AssociateKeys = summary.Associates.ToList();
            this.SyncExtendedAssociates(summary);
        }
    }
}
