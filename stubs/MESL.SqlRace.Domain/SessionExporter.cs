// Working replacement for the session-data library: export of sessions to session files and import from them.
namespace MESL.SqlRace.Domain
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using SELNEVO.Core;

    internal static class SessionExporter
    {
        /// <summary>Writes the chosen part of <paramref name="source"/>, under its key, as a new session file at <paramref name="path"/>.</summary>
        public static void Export(
            Session source,
            string path,
            IReadOnlyList<string> parametersToExport,
            IReadOnlyList<int> lapsToExport,
            long? customStartTime,
            long? customEndTime,
            bool exportEvents,
            bool exportErrors,
            bool exportMarkers,
            bool exportSessionConstants,
            uint consortiumId,
            string sessionIdentifier,
            Action<int> progress)
        {
            var laps = source.LapCollection.OrderBy(l => l.StartTime).ToList();
            var start = customStartTime ?? source.StartTime;
            var end = customEndTime ?? source.EndTime;
            if (!customStartTime.HasValue && lapsToExport != null && lapsToExport.Count > 0 && !(lapsToExport.Count == 1 && lapsToExport[0] == 0 && laps.Count <= 1))
            {
                var chosen = lapsToExport.Where(i => i >= 0 && i < laps.Count).Select(i => laps[i]).ToList();
                if (chosen.Count > 0)
                {
                    start = chosen.Min(l => l.StartTime);
                    end = chosen.Max(l => l.EndTime ?? source.EndTime);
                }
            }

            var connectionString = SessionStore.CreateConnectionString(path);
            var store = SessionStore.For(connectionString);
            var target = new Session(source.Key, sessionIdentifier ?? source.Identifier, connectionString, source.SessionType, source.TimeOfRecording)
            {
                Store = store,
                TeamId = consortiumId
            };

            var set = target.CreateConfiguration();
            var parameters = source.Parameters.Where(p => parametersToExport == null || parametersToExport.Count == 0 || parametersToExport.Contains(p.Identifier)).ToList();
            var channelIds = parameters.OfType<ChannelBasedParameter>().SelectMany(p => p.ChannelIds).Distinct().ToList();
            set.ParameterGroups.AddRange(source.ParameterGroups);
            set.ApplicationGroups.AddRange(source.ApplicationGroups);
            set.Conversions.AddRange(source.Conversions);
            set.Channels.AddRange(source.Channels.Where(c => channelIds.Contains(c.Id)));
            set.Parameters.AddRange(parameters.Select(Clone));
            set.EventDefinitions.AddRange(source.EventDefinitions);
            set.ErrorDefinitions.AddRange(source.ErrorDefinitions);
            target.Apply(set, false);
            progress?.Invoke(10);

            foreach (var item in source.Items)
            {
                target.Items.Add(new SessionDataItem(item.Name, item.Value));
            }

            foreach (var lap in laps.Where(l => (l.EndTime ?? long.MaxValue) > start && l.StartTime <= end))
            {
                ((Collections.ItemCollection<Lap>)target.LapCollection).Load(target.LapCollection.Append(new Lap(lap.StartTime, lap.Number, lap.TriggerSource, lap.Name, lap.CountForFastestLap)
                {
                    EndTime = lap.EndTime,
                    SessionKey = target.Key
                }).ToList());
            }

            var done = 0;
            foreach (var channelId in channelIds)
            {
                var (timestamps, values) = source.GetChannelData(channelId).Snapshot();
                for (var i = 0; i < timestamps.Length; i++)
                {
                    if (timestamps[i] >= start && timestamps[i] <= end)
                    {
                        target.AddChannelSample(channelId, timestamps[i], values[i], true);
                        target.ExtendTimeRange(timestamps[i]);
                    }
                }

                progress?.Invoke(10 + (80 * ++done / Math.Max(1, channelIds.Count)));
            }

            if (exportEvents)
            {
                target.Events.Load(source.Events.Where(e => e.TimeStamp >= start && e.TimeStamp <= end).ToList());
            }

            if (exportErrors)
            {
                target.Errors.Load(source.Errors.Where(e => e.FirstOccurrenceTimestamp >= start && e.FirstOccurrenceTimestamp <= end).ToList());
            }

            if (exportMarkers)
            {
                target.Markers.Load(source.Markers.Where(m => !m.IsTransient && (m.StartTimestamp ?? start) <= end && (m.EndTimestamp ?? m.StartTimestamp ?? end) >= start).ToList());
            }

            if (exportSessionConstants)
            {
                foreach (var constant in source.Constants)
                {
                    target.AddConstant(constant);
                }
            }

            if (target.StartTime == long.MaxValue)
            {
                target.StartTime = start;
                target.EndTime = end;
            }

            target.SetState(SessionState.Historical);
            store.SaveContent(target);
            progress?.Invoke(100);
        }

        /// <summary>Writes the whole of <paramref name="source"/> into <paramref name="store"/> under <paramref name="key"/>, replacing a session stored there under that key.</summary>
        public static void CopyInto(Session source, SessionStore store, SessionKey key, string connectionString)
        {
            if (store.Exists)
            {
                store.DeleteSession(key);
            }

            var target = new Session(key, source.Identifier, connectionString, source.SessionType, source.TimeOfRecording) { Store = store, TeamId = source.TeamId };
            var set = target.CreateConfiguration();
            set.ParameterGroups.AddRange(source.ParameterGroups);
            set.ApplicationGroups.AddRange(source.ApplicationGroups);
            set.Conversions.AddRange(source.Conversions);
            set.Channels.AddRange(source.Channels);
            set.Parameters.AddRange(source.Parameters.Select(Clone));
            set.EventDefinitions.AddRange(source.EventDefinitions);
            set.ErrorDefinitions.AddRange(source.ErrorDefinitions);
            target.Apply(set, false);
            target.Items.Load(source.Items.ToList());
            ((Collections.ItemCollection<Lap>)target.LapCollection).Load(source.LapCollection.Select(l => new Lap(l.StartTime, l.Number, l.TriggerSource, l.Name, l.CountForFastestLap)
            {
                EndTime = l.EndTime,
                SessionKey = key
            }).ToList());
            target.Events.Load(source.Events.ToList());
            target.Errors.Load(source.Errors.ToList());
            target.Markers.Load(source.Markers.ToList());
            foreach (var constant in source.Constants)
            {
                target.AddConstant(constant);
            }

            foreach (var channelId in source.ChannelIdsWithData)
            {
                var (timestamps, values) = source.GetChannelData(channelId).Snapshot();
                for (var i = 0; i < timestamps.Length; i++)
                {
                    target.AddChannelSample(channelId, timestamps[i], values[i], true);
                }
            }

            target.StartTime = source.StartTime;
            target.EndTime = source.EndTime;
            target.SetState(source.State == SessionState.Live ? SessionState.Historical : source.State);
            store.SaveContent(target);
        }

        private static ParameterBase Clone(ParameterBase parameter)
        {
            if (parameter is not ChannelBasedParameter channelBased)
            {
                return parameter;
            }

            return SessionStore.ParameterData.From(channelBased).ToParameter(parameter.Identifier, parameter.Name, parameter.Description);
        }
    }
}
