/*
 * Writes diagnostic metrics into a SqlRace session held in the database named by ConnectionString.
 * StartLogging opens or creates a session named after the machine and the given session name.
 * LogData and LogEvent then append values to that session, creating a parameter with its own
 * channel, or an event definition, the first time each name is seen. Channel and event ids come
 * from the counters lastChannelId and nextEventId, which are raised to the stored maxima when an
 * existing session is loaded. StopLogging either writes the counters back as session items or ends
 * and closes the session, and Dispose(true) goes through it. StartLogging must run before logging,
 * since it sets metricsTime and session.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Diagnostics;
using RENVINIX.Atlas.Platform.Interfaces.Diagnostics;
using MESL.SqlRace.Domain;
using MESL.SqlRace.Domain.Query;
using MESL.SqlRace.Enumerators;
using SessionKey = SELNEVO.Core.SessionKey;

namespace RENVINIX.Atlas.Platform.Diagnostics.Providers
{
    internal sealed class SqlRaceMetricsSessionAdapter : DisposableBase, ISqlRaceMetricsSession
    {
        private readonly string currentBuild;
        private readonly ILogger logger;
        private readonly string sqlraceVersion;
        /// <summary>
        /// Guards the second lookup and the creation of parameters and event definitions, so a
        /// caller that finds a name missing re-checks after any other caller has committed it.
        /// </summary>
        private readonly object lockobject = new object();
        /// <summary>
        /// Passed as the session type when StartLogging creates a new session.
        /// </summary>
        private const string SessionType = "MetricsSession";
        private IClientSession clientSession;
        /// <summary>
        /// Loaded from the session's CurrentTimestamp item when an open session is restarted, and
        /// written back by StopLogging(false).
        /// </summary>
        private long currentTimestamp;
        private bool disposed;
        /// <summary>
        /// Last channel id handed out. GetNextChannelId pre-increments it, so ids start at 1 and 0
        /// stays free to mean "no channel" to LogData.
        /// </summary>
        private uint lastChannelId;
        private SqlRaceMetricsTime metricsTime;
        /// <summary>
        /// Last event definition id used. It is incremented before each new definition, so ids
        /// start at 1 and 0 means "no group" to LogEvent.
        /// </summary>
        private int nextEventId;
        private Session session;
        /// <summary>
        /// Set by StopLogging(true) and cleared by StartLogging. While it is set,
        /// GetOrCreateParameter returns 0, so LogData drops values.
        /// </summary>
        private bool sessionClosing;
        private SessionManager sessionManager;
        private IList<MESL.SqlRace.Domain.SessionSummary> sqlRaceSessionSummaries;
        private MESL.SqlRace.Domain.SessionSummary sqlRaceSessionSummary;

        /// <summary>
        ///     Initializes a new instance of the SqlRaceMetricsSessionAdapter class.
        /// </summary>
        /// <param name="atlasEnvironmentInfoProvider">
        ///     Gives access to Atlas build versions.
        /// </param>
        public SqlRaceMetricsSessionAdapter(IAtlasEnvironmentInfoProvider atlasEnvironmentInfoProvider, ILogger logger, string connectionString)
        {
            this.ConnectionString = connectionString;
            // Both build versions are captured once here and later written into the items and laps
            // of each session this adapter creates.
            this.currentBuild = atlasEnvironmentInfoProvider.AtlasBuildVersion;
            this.sqlraceVersion = atlasEnvironmentInfoProvider.SQLRaceBuildVersion;
            this.logger = logger;
        }

        /// <summary>
        ///     Gets the connection string of the Atlas Metrics SQL database.
        /// </summary>
        public string ConnectionString { get; private set; }

        /// <summary>
        ///     Gets whether metrics are being logged.
        /// </summary>
        public bool IsEnabled
        {
            // True once StartLogging has reached the database, because sessionManager is only
            // assigned there. Neither StopLogging nor ResetMetricsDatabase clears it.
            get { return sessionManager != null; }
        }

        #region ISqlRaceMetricsSession Members

        /// <summary>
        ///     Close a session.
        /// </summary>
        public void CloseSession(string sessionName)
        {
            // The name is matched against the stored Identifier, which for sessions made by
            // StartLogging has the form machine name, underscore, session name. An unknown name
            // does nothing, and Core.TeardownMetrics runs only after a found session is closed.
            var sessionToBeClosed = FindSessionByName(sessionName);
            if (sessionToBeClosed == null)
            {
                return;
            }
            sessionToBeClosed.Close();
            Core.TeardownMetrics();
        }

        /// <summary>
        ///     Log to a SQL Race session.
        /// </summary>
        public void LogData(string name, string description, string category, string units, double convertedValue)
        {
            // A zero channel id means there is no session, the session is closing, or the
            // configuration commit failed, and the value is dropped.
            var channelId = GetOrCreateParameter(name, description, category, units);
            if (channelId == 0)
            {
                return;
            }
            // The double is stored as its 8 raw bytes, matching the 64-bit floating point row-data
            // channel created in CreateConfigForParameter.
            var datarow = BitConverter.GetBytes(convertedValue);
            // Each call writes one row holding one channel, stamped with the current metrics time.
            session.AddRowData(metricsTime.Now, new List<uint> { channelId }, datarow, false);
        }

        /// <summary>
        ///     Log an event to a SQL Race session.
        /// </summary>
        public void LogEvent(string name, string description, string category, double convertedValue,
                             string additional)
        {
            // The time is taken before the group lookup, so a new event definition commit does not
            // shift the event's timestamp.
            var now = metricsTime.Now;
            // Events are grouped by category and keyed by name. A definition created here gets
            // High priority.
            var groupElementId = GetOrCreateEventGroup(category, name, EventPriorityType.High);
            if (groupElementId == 0 || session == null)
            {
                return;
            }
            session.Events.AddEventData(groupElementId, category, now, new List<double> { convertedValue }, true, description);
        }

        /// <summary>
        ///     Point to a new metrics database.
        /// </summary>
        public void ResetMetricsDatabase(string connectionString)
        {
            // Only the references are dropped: the old session is not closed, and sessionManager
            // and both id counters are kept. The next StartLogging therefore takes the
            // create-or-load path against the new database.
            this.ConnectionString = connectionString;
            this.clientSession = null;
            this.session = null;
        }

        /// <summary>
        ///     Start logging metrics data for this process.
        /// </summary>
        public void StartLogging(string sessionName)
        {
            // metricsTime is reset on every start, before the connection check, so it is set even
            // when nothing is opened.
            var startDate = DateTime.Now;
            metricsTime = new SqlRaceMetricsTime(startDate);
            sessionClosing = false;
            // Without a connection string, StartLogging returns before opening a session or
            // logging the initial event.
            if (ConnectionString == null)
            {
                return;
            }
            // A null session means a first start or a reset database. Otherwise the open session
            // is resumed with a new lap.
            if (session == null)
            {
                // Example: machine WS01 and session name Atlas give WS01_Atlas, which is used both
                // to find an existing session and to name a new one.
                var sessionId = string.Format("{0}_{1}", Environment.MachineName, sessionName);
                logger.Trace("Starting SQL Race Metrics logging. Session identifier: {0}", sessionId);
                sessionManager = SessionManager.CreateSessionManager();
                // The returned summaries are searched in memory for the first one whose Identifier
                // equals sessionId.
                sqlRaceSessionSummaries = sessionManager.FindBySessionItems(null, ConnectionString);
                sqlRaceSessionSummary =
                    sqlRaceSessionSummaries.FirstOrDefault(summary => summary.Identifier.Equals(sessionId));
                if (sqlRaceSessionSummary == null)
                {
                    // A new session gets a fresh key, a first lap numbered 0 and descriptive
                    // items. The LastChannelId item takes one channel id, so on a fresh adapter
                    // the item holds 1 and the first parameter gets channel 2.
                    clientSession = sessionManager.CreateSession(ConnectionString, SessionKey.NewKey(), sessionId,
                                                                 startDate, SessionType);
                    session = clientSession.Session;
                    session.Laps.Add(new Lap(metricsTime.Now, 0, 0, currentBuild, true));
                    session.Items.Add(new SessionDataItem("Computer Name", Environment.MachineName));
                    session.Items.Add(new SessionDataItem("Session Name", sessionId));
                    session.Items.Add(new SessionDataItem("Session Description", "Atlas 10 Metrics"));
                    session.Items.Add(new SessionDataItem("CurrentTimeStamp", metricsTime.Now));
                    session.Items.Add(new SessionDataItem("ATLASBuild", currentBuild));
                    session.Items.Add(new SessionDataItem("SQLRaceBuild", sqlraceVersion));
                    session.Items.Add(new SessionDataItem("LastChannelId", GetNextChannelId()));
                }
                else
                {
                    // Loading raises the counters to the highest channel id among channel-based
                    // parameters and the highest event definition id, and DefaultIfEmpty(0) stops
                    // Max from throwing on an empty session. Example: stored channels 1 to 5 with
                    // lastChannelId 0 leave it at 5, so the next parameter gets channel 6.
                    clientSession = sessionManager.Load(sqlRaceSessionSummary.Key, ConnectionString);
                    session = clientSession.Session;
                    lastChannelId = Math.Max(lastChannelId,
                        session.Parameters.OfType<ChannelBasedParameter>().SelectMany(p => p.ChannelIds).DefaultIfEmpty(0u).Max());
                    nextEventId = Math.Max(nextEventId,
                        session.EventDefinitions.Select(e => e.EventDefinitionId).DefaultIfEmpty(0).Max());
                }
            }
            else
            {
                // The lap number is the current lap count plus one, for example 2 after one lap.
                // The counters are then reloaded from the session items.
                session.Laps.Add(new Lap(metricsTime.Now, (short)(session.Laps.Count() + 1), 0, currentBuild, true));
                foreach (var item in session.Items)
                {
                    switch (item.Name)
                    {
                        case "LastChannelId":
                            // The value goes through ToString and Parse, so it must print as a
                            // plain unsigned integer or Parse throws.
                            lastChannelId = uint.Parse(item.Value.ToString());
                            break;
                        case "CurrentTimestamp":
                            currentTimestamp = long.Parse(item.Value.ToString());
                            break;
                    }
                }
            }
            //fake event to link it to the fake channel
            LogEvent("Session Initialised", "test", "ATLAS_Debug", 0, string.Empty);
        }

        /// <summary>
        ///     Stop logging metrics data by this process.
        /// </summary>
        public void StopLogging(bool closeSession)
        {
            // There is nothing to stop if StartLogging never opened a session or the session was
            // already closed.
            if (session == null)
            {
                return;
            }
            logger.Trace("Stopping SQL Race Metrics logging. Session identifier: {0}", session.Identifier);
            if (!closeSession)
            {
                //overwrite last channel id and timestamp to allow access from other processes
                session.Items.Overwrite(new SessionDataItem("CurrentTimestamp", currentTimestamp),
                                        item => item.Name == "CurrentTimestamp");
                session.Items.Overwrite(new SessionDataItem("LastChannelId", lastChannelId),
                                        item => item.Name == "LastChannelId");
            }
            else
            {
                // Set first, so GetOrCreateParameter returns 0 and LogData drops values while the
                // session is being ended.
                sessionClosing = true;
                // Set the end date on the Session and Lap.
                session.EndData();
                clientSession.Close();
                // Clearing both references lets a later StartLogging create or load a session
                // again.
                session = null;
                clientSession = null;
                Dispose(false);
                Core.TeardownMetrics();
            }
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            // Only an explicit Dispose(true) acts, and only once. It closes the session through
            // StopLogging(true).
            if (disposed || !disposing)
            {
                return;
            }
            disposed = true;
            StopLogging(true);
        }

        /// <summary>
        /// Maps units to printf-style display formats: four decimals for ms, two for ns, an integer
        /// for #, and no decimals for any other unit, including null, which falls to default.
        /// </summary>
        private static string CreateParameterFormat(string units)
        {
            switch (units)
            {
                case "ms":
                    return "%5.4f";
                case "ns":
                    return "%5.2f";
                case "#":
                    return "%5d";
                default:
                    return "%5.0f";
            }
        }

        /// <summary>
        /// Builds and commits one configuration: an application group, a parameter group named
        /// after the category, a rational conversion, one 64-bit floating point row-data channel
        /// and a parameter bound to that channel. The channel id is taken before Commit, so a
        /// failed commit still uses up the id, and 0 is returned.
        /// </summary>
        private uint CreateConfigForParameter(Session session, string parameterName, string parameterDescription,
                                              string category, string units)
        {
            var configurationSet = session.CreateConfiguration();
            var groups = new List<ParameterGroup>
                {
                    new ParameterGroup(category, category)
                };
            var group = new ApplicationGroup("Atlas 10 Diagnostics", "Atlas 10 Diagnostics", new List<string> { category });
            configurationSet.AddGroup(group);
            configurationSet.AddParameterGroups(groups);

            // The conversion name is the parameter name plus -RC, so each parameter gets its own
            // conversion.
            var conversion = new RationalConversion(parameterName + "-RC", units, CreateParameterFormat(units), 0, 1, 0,
                                                    0, 0, 1);
            var newChannelId = GetNextChannelId();
            var channel = new Channel(newChannelId, "SlowRowDataChannel", 0, DataType.FloatingPoint64Bit, ChannelDataSourceType.RowData,
                                      "", false);
            var parameter = new Parameter(parameterName, parameterName, parameterDescription, 60000, 0, 60000, 0, 0,
                                          4294967295, 0, conversion.Name, new List<string> { category }, channel.Id);
            configurationSet.AddConversion(conversion);
            configurationSet.AddParameter(parameter);
            configurationSet.AddChannel(channel);
            try
            {
                configurationSet.Commit();
                return newChannelId;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        private IClientSession FindSessionByName(string sessionName)
        {
            // Needs sessionManager, which is set by StartLogging, to load the match. Returns the
            // first session whose Identifier equals sessionName, or null when none matches.
            var queryManager = QueryManager.CreateQueryManager(ConnectionString);
            var filter = new ScalarFilter("Identifier", MatchingRule.EqualTo, sessionName, true);
            queryManager.Filter = filter;
            var getSessions = queryManager.ExecuteQuery();
            var found = getSessions.FirstOrDefault();
            if (found == null)
            {
                return null;
            }
            return sessionManager.Load(found.Key, ConnectionString);
        }

        private uint GetNextChannelId()
        {
            // Pre-increments, so ids are 1-based and consecutive within this adapter.
            lastChannelId++;
            return lastChannelId;
        }

        /// <summary>
        /// Does a lock-free search first, then repeats the search under lockobject before creating,
        /// so callers asking for the same group and name do not both add a definition. Returns 0
        /// only when there is no session; a failed commit throws out of this method.
        /// </summary>
        private int GetOrCreateEventGroup(string group, string eventName, EventPriorityType priority)
        {
            if (session == null)
            {
                return 0;
            }
            var eventDefinition = session.EventDefinitions.FirstOrDefault(
                evnt => evnt.GroupName == @group &&
                        evnt.Description == eventName);
            if (eventDefinition == null)
            {
                lock (lockobject)
                {
                    eventDefinition = session.EventDefinitions.FirstOrDefault(
                        evnt => evnt.GroupName == @group &&
                                evnt.Description == eventName);
                    if (eventDefinition != null) 
                        return eventDefinition.EventDefinitionId;

                    var conversions = new List<ConversionBase>
                        {
                            new TextConversion(eventName, string.Empty, "%s", new double[1], new[] { string.Empty },
                                               string.Empty)
                        };
                    
                    // Example: after loading a session whose highest definition id is 7, the new
                    // definition gets 8.
                    nextEventId++;

                    var configurationSet = session.CreateConfiguration();
                    var eventDefinitions = new List<EventDefinition>
                        {
                            new EventDefinition(nextEventId, eventName, priority,
                                                new List<string> { conversions[0].Name }, @group)
                        };

                    configurationSet.AddConversions(conversions);
                    configurationSet.AddEventDefinitions(eventDefinitions);
                    configurationSet.Commit();
                }
                return nextEventId;
            }
            return eventDefinition.EventDefinitionId;
        }

        /// <summary>
        /// Uses the same double-checked pattern as GetOrCreateEventGroup, keyed on the parameter
        /// identifier only. An existing parameter yields its first channel id, and a stored
        /// parameter that is not a Parameter makes the cast throw.
        /// </summary>
        private uint GetOrCreateParameter(string name, string description, string category, string units)
        {
            // Returns 0 while closing or before a session exists, and LogData treats 0 as "skip
            // this value".
            if (sessionClosing || session == null)
            {
                return 0;
            }

            var parameter = session.Parameters.FirstOrDefault(x => x.Identifier == name);
            if (parameter != null)
                return ((Parameter)parameter).ChannelIds.First();

            lock (lockobject)
            {
                parameter = session.Parameters.FirstOrDefault(x => x.Identifier == name);
                if (parameter != null) 
                    return ((Parameter)parameter).ChannelIds.First();

                var newChannelId = CreateConfigForParameter(session, name, description, category, units);
                return newChannelId;
            }
        }
    }
}
