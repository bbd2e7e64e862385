/*
 * Records diagnostics values and events into a SQL Race session at a connection string.
 * StartLogging creates the session on first use, or loads one whose machine-and-name identifier
 * already exists. Values go to lazily created parameters, each backed by its own 32-bit float
 * row-data channel, and events go to lazily created event definitions. Both creation paths look up
 * first, then re-check under a shared lock before committing a configuration. Channel ids come
 * from a running counter that StopLogging(false) saves into session items and a repeat
 * StartLogging restores. StopLogging(true) or disposal ends and closes the session, after which
 * values and events are dropped until StartLogging runs again.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Core.System;
using RENVINIX.Atlas.Platform.Interfaces.Diagnostics;
using SELNEVO.Core;

using MESL.SqlRace.Domain;
using MESL.SqlRace.Domain.Query;
using MESL.SqlRace.Enumerators;

namespace RENVINIX.Atlas.Platform.Diagnostics
{
  internal sealed class SqlRaceMetricsSessionAdapter : DisposableBase, ISqlRaceMetricsSession
  {
    /// <summary>
    /// Session type passed to CreateSession when a new session is created.
    /// </summary>
    private const string SessionType = "MetricsSession";
    private readonly string currentBuild;
    private readonly ILogger logger;
    private readonly string sqlraceVersion;

    private IClientSession clientSession;
    private long currentTimestamp;
    /// <summary>
    /// Highest channel id handed out so far; GetNextChannelId pre-increments it, so a zero counter
    /// yields 1 first and 0 can signal failure.
    /// </summary>
    private uint lastChannelId;
    /// <summary>
    /// Created afresh on every StartLogging; its Now supplies the timestamps for rows, laps, items
    /// and events.
    /// </summary>
    private RecordProviders.SqlRaceMetricsTime metricsTime;
    /// <summary>
    /// Last event definition id created; combined with the ids already in the session so a new id
    /// is higher than all of them.
    /// </summary>
    private int nextEventId;
    private Session session;
    /// <summary>
    /// Set by StopLogging(true) and cleared by StartLogging; while set, GetOrCreateParameter
    /// returns 0 and LogData drops values.
    /// </summary>
    private bool sessionClosing;
    private SessionManager sessionManager;
    private SessionSummary sqlRaceSessionSummary;
    /// <summary>
    /// Serialises parameter and event definition creation, which both commit session configuration.
    /// </summary>
    private readonly object lockobject = new object();

    public SqlRaceMetricsSessionAdapter(IAtlasEnvironmentInfoProvider atlasEnvironmentInfoProvider, ILogger logger, string connectionString)
    {
      this.ConnectionString = connectionString;
      this.currentBuild = atlasEnvironmentInfoProvider.AtlasBuildVersion;
      this.sqlraceVersion = atlasEnvironmentInfoProvider.SQLRaceBuildVersion;
      this.logger = logger;
    }

    public string ConnectionString { get; private set; }

    /// <summary>
    /// True once StartLogging has passed the connection string check and created a session manager;
    /// ResetMetricsDatabase does not clear it.
    /// </summary>
    public bool IsEnabled => this.sessionManager != null;

    public void CloseSession(string sessionName)
    {
      // Searches the database by identifier rather than using the held session, so it can close a
      // session this instance did not open.
      IClientSession session = this.FindSessionByName(sessionName);
      if (session == null)
      {
        return;
      }

      session.Close();
      Core.TeardownMetrics();
    }

    /// <summary>
    /// The value is written as four little-endian bytes of a float, matching the 32-bit channel
    /// type. A returned id of 0 means no session, a closing session or a failed commit,
    /// and the value is dropped.
    /// </summary>
    public void LogData(string name, string description, string category, string units, double convertedValue)
    {
      // Only the first call for a name creates the parameter with this description, category and
      // units; later calls find it by name and ignore them.
      uint parameterId = this.GetOrCreateParameter(name, description, category, units);
      if (parameterId == 0)
      {
        return;
      }

      // Casting to float keeps about seven significant digits of the value.
      var convertedData = BitConverter.GetBytes((float)convertedValue);
      // The row lists a single channel, so the byte array is exactly that channel's four bytes.
      this.session.AddRowData(this.metricsTime.Now, new List<uint> { parameterId }, convertedData, false);
    }

    public void LogEvent(string name, string description, string category, double convertedValue, string additional)
    {
      // The time is read before the event definition is looked up or created, so the event is
      // stamped with the call time rather than the time after a commit.
      long now = this.metricsTime.Now;
      // Every event definition is created with high priority, keyed by category as group name and
      // by name as description.
      int eventDefinitionId = this.GetOrCreateEventGroup(category, name, EventPriorityType.High);
      if (eventDefinitionId == 0 || this.session == null)
      {
        return;
      }

      // The value is stored unconverted as a one-element list; the additional argument is not
      // written.
      this.session.Events.AddEventData(eventDefinitionId, category, now, new List<double> { convertedValue }, true, description);
    }

    public void ResetMetricsDatabase(string connectionString)
    {
      // Clears the session references so the next StartLogging creates or loads a session in the
      // new database; the session manager and channel counter are kept.
      this.ConnectionString = connectionString;
      this.clientSession = null;
      this.session = null;
    }

    public void StartLogging(string sessionName)
    {
      // The same local time is the new session's start time and the origin of metricsTime.
      DateTime sessionStartTime = DateTime.Now;
      this.metricsTime = new RecordProviders.SqlRaceMetricsTime(sessionStartTime);
      this.sessionClosing = false;

      // Without a connection string only the clock is set up; the closing event is then dropped
      // because there is no session.
      if (this.ConnectionString == null)
      {
        return;
      }

      if (this.session == null)
      {
        // Example: machine PC1 and session name Main give identifier PC1_Main, which is also the
        // key matched against existing summaries.
        string sessionId = string.Format("{0}_{1}", Environment.MachineName, sessionName);

        this.logger.Trace("Starting SQL Race Metrics logging. Session identifier: {0}", sessionId);

        this.sessionManager = SessionManager.CreateSessionManager();
        // Lists session summaries at the connection string, then picks the one whose identifier
        // equals sessionId.
        var sqlraceSummaries = this.sessionManager.FindBySessionItems(null, this.ConnectionString);

        this.sqlRaceSessionSummary = sqlraceSummaries.FirstOrDefault(summary => summary.Identifier.Equals(sessionId));

        if (this.sqlRaceSessionSummary == null)
        {
          this.clientSession = this.sessionManager.CreateSession(
            this.ConnectionString,
            SessionKey.NewKey(),
            sessionId,
            sessionStartTime,
            SessionType);
          this.session = this.clientSession.Session;

          // Set some data for the new session
          this.session.LapCollection.Add(new Lap(this.metricsTime.Now, 0, 0, this.currentBuild, true));

          // add items.
          this.session.Items.Add(new SessionDataItem("Computer Name", Environment.MachineName));
          this.session.Items.Add(new SessionDataItem("Session Name", sessionId));
          this.session.Items.Add(new SessionDataItem("Session Description", "Atlas 10 Metrics"));
          this.session.Items.Add(new SessionDataItem("CurrentTimeStamp", this.metricsTime.Now));
          this.session.Items.Add(new SessionDataItem("ATLASBuild", currentBuild));
          this.session.Items.Add(new SessionDataItem("SQLRaceBuild", sqlraceVersion));          

          // Reserves a channel id for this item; with a zero counter it stores 1, so the first
          // parameter created gets channel 2.
          this.session.Items.Add(new SessionDataItem("LastChannelId", this.GetNextChannelId()));
        }
        else
        {
          // A reloaded session continues channel ids after the highest channel its parameters use.
          this.clientSession = this.sessionManager.Load(this.sqlRaceSessionSummary.Key, this.ConnectionString);
          this.session = this.clientSession.Session;
          // DefaultIfEmpty gives 0 when the session has no channel-based parameters, so the next
          // channel id is 1.
          this.lastChannelId = this.session.Parameters.OfType<ChannelBasedParameter>().SelectMany(p => p.ChannelIds).DefaultIfEmpty(0u).Max();
        }
      }
      else
      {
        // Restarting an already open session adds a lap numbered one past the current count, e.g.
        // two existing laps give lap 3.
        int lapId = this.session.LapCollection.Count() + 1;
        this.session.LapCollection.Add(new Lap(this.metricsTime.Now, (short)lapId, 0, this.currentBuild, true));

        // Else get the last saved value for timestamp and channel id
        foreach (SessionDataItem item in this.session.Items)
        {
          // Restores the counters saved by StopLogging(false); an item that is absent leaves its
          // field unchanged.
          switch (item.Name)
          {
            case "LastChannelId":
              this.lastChannelId = uint.Parse(item.Value.ToString());
              break;

            case "CurrentTimestamp":
              this.currentTimestamp = long.Parse(item.Value.ToString());
              break;
          }
        }
      }

      // Logged on every call; on first use it also creates the ATLAS_Debug event definition, and
      // it is dropped when there is no session.
      this.LogEvent("Session Initialised", "test", "ATLAS_Debug", 0.0, string.Empty);
    }

    public void StopLogging(bool closeSession)
    {
      if (this.session != null)
      {
        this.logger.Trace("Stopping SQL Race Metrics logging. Session identifier: {0}", this.session.Identifier);
        // This is to save the last channel id so it 
        // can be continued again on next session.
        if (!closeSession)
        {
          // Overwrite replaces the item with the matching name, so a repeat StartLogging on this
          // still-open session reads these values back.
          this.session.Items.Overwrite(
            new SessionDataItem("CurrentTimestamp", this.currentTimestamp),
            item => item.Name == "CurrentTimestamp");

          this.session.Items.Overwrite(
            new SessionDataItem("LastChannelId", this.lastChannelId),
            item => item.Name == "LastChannelId");
        }
        else
        {
          // Set before teardown so LogData calls after this point create no parameters.
          this.sessionClosing = true;
          this.session.EndData();
          this.clientSession.Close();
          this.session = null;
          this.clientSession = null;
          this.Dispose(false);
          Core.TeardownMetrics();
        }
      }
    }

    protected override void OnDisposeManagedResources()
    {
      // Disposal ends and closes the session the same way as StopLogging(true).
      this.StopLogging(true);
    }

    /// <summary>
    /// Commits one configuration holding an application group, a parameter group, a conversion, a
    /// channel and a parameter; returns the new channel id, or 0 if the commit throws, and on
    /// failure the counter has still advanced, so that id goes unused.
    /// </summary>
    private uint CreateConfigForParameter(
      Session session,
      string parameterName,
      string parameterDescription,
      string category,
      string units)
    {
      var config = session.CreateConfiguration();

      // The category names both the parameter group and the only member of the application group.
      var parameterGroup = new List<ParameterGroup> { new ParameterGroup(category, category) };
      var applicationGroup = new ApplicationGroup(
        "Atlas 10 Diagnostics",
        "Atlas 10 Diagnostics",
        new List<string>
        {
                    category
        });
      config.AddGroup(applicationGroup);
      config.AddParameterGroups(parameterGroup);

      // Named after the parameter with an "-RC" suffix; the parameter refers to the conversion by
      // that name.
      var rc = new RationalConversion(
        parameterName + "-RC",
        units,
        CreateParameterFormat(units),
        0,
        1,
        0,
        0,
        0,
        1);

      uint channelId = this.GetNextChannelId();

      // Each parameter gets its own row-data channel of 32-bit floats, which is why LogData writes
      // four float bytes.
      var channel = new Channel(
        channelId,
        "SlowRowDataChannel",
        0,
        DataType.FloatingPoint32Bit,
        ChannelDataSourceType.RowData,
        string.Empty,
        false);

      // The parameter is linked to its conversion by name and to its channel by id.
      var newParameter = new Parameter(
        parameterName,
        parameterName,
        parameterDescription,
        60.0 * 1000,
        0,
        60.0 * 1000,
        0,
        0,
        uint.MaxValue,
        0,
        rc.Name,
        new List<string>
        {
                    category
        },
        channel.Id);


      // Conversion, parameter and channel are all added before a single commit, so they are stored
      // together or not at all.
      config.AddConversion(rc);
      config.AddParameter(newParameter);
      config.AddChannel(channel);
      try
      {
        config.Commit();
        return channelId;
      }
      catch (Exception)
      {
        return 0;
      }
    }

    /// <summary>
    /// Maps units to a display format: "ms" shows four decimals, "ns" two, "#" an integer, and any
    /// other unit, including null, no decimals.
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

    private IClientSession FindSessionByName(string sessionName)
    {
      // Queries the database directly by identifier and loads only the first matching summary.
      var query = QueryManager.CreateQueryManager(this.ConnectionString);
      var filter = new ScalarFilter(
        "Identifier",
        MESL.SqlRace.Domain.Query.MatchingRule.LiteralMatch,
        sessionName,
        true);
      query.Filter = filter;

      var sessionSearch = query.ExecuteQuery();

      var summary = sessionSearch.FirstOrDefault();
      if (summary == null)
      {
        return null;
      }

      // Falls back to a new session manager when StartLogging has not created one.
      IClientSession session = (this.sessionManager ?? SessionManager.CreateSessionManager()).Load(summary.Key, this.ConnectionString);
      return session;
    }

    /// <summary>
    /// Has no locking of its own; it is called from StartLogging and from CreateConfigForParameter
    /// inside the lock.
    /// </summary>
    private uint GetNextChannelId()
    {
      this.lastChannelId++;
      return this.lastChannelId;
    }

    /// <summary>
    /// Returns 0 without a session, otherwise the id of the existing or newly committed definition.
    /// </summary>
    private int GetOrCreateEventGroup(string group, string eventName, EventPriorityType priority)
    {
      if (this.session == null)
      {
        return 0;
      }

      // Check if the event already exists
      EventDefinition eventDefinition = this.session.EventDefinitions.FirstOrDefault(evnt => evnt.GroupName == group && evnt.Description == eventName);
      if (eventDefinition != null)
      {
        return eventDefinition.EventDefinitionId;
      }

      // If we are here, we haven't found it, so lock before we create one.
      lock (this.lockobject)
      {
        // might have been created while waiting,
        eventDefinition = this.session.EventDefinitions.FirstOrDefault(evnt => evnt.GroupName == group && evnt.Description == eventName);
        if (eventDefinition != null)
        {
          return eventDefinition.EventDefinitionId;
        }

        // A text conversion named after the event is committed with the definition, which refers
        // to it by that name.
        var conversions = new List<ConversionBase>
        {
          new TextConversion(eventName, string.Empty,
            "%s", new double[1], new[] { string.Empty }, string.Empty),
        };

        // Event ids continue after the highest definition id already in the session.
        this.nextEventId = Math.Max(this.nextEventId, this.session.EventDefinitions.Select(evnt => evnt.EventDefinitionId).DefaultIfEmpty(0).Max()) + 1;
        // Example of the id rule: existing ids 1 and 4 with nextEventId 2 give max(2, 4) + 1 = 5.
        ConfigurationSet config = this.session.CreateConfiguration();
        var eventDefinitions = new List<EventDefinition> { new EventDefinition(
          this.nextEventId,
          eventName,
          priority,
          new List<string> { conversions[0].Name },
          group)
        };

        config.AddConversions(conversions);
        config.AddEventDefinitions(eventDefinitions);
        // Unlike parameter creation, a failed commit here propagates to the caller.
        config.Commit();
      }

      return this.nextEventId;
    }

    private uint GetOrCreateParameter(string name, string description, string category, string units)
    {
      // SessionClosing check is for if the user turns off Logging and then attempts
      // to log something - the session is obviously null at this point, but we don't want
      // to attempt to create a new section for what has otherwise ended (only until a new session
      // is created with StartLogging)
      if (this.sessionClosing || this.session == null)
      {
        return 0;
      }

      // If we find the parameter in the index list, we get the channel id.
      var parameter = this.session.Parameters.FirstOrDefault(x => x.Identifier == name);
      if (parameter == null)
      {
        lock (this.lockobject)
        {
          // Make sure the parameter wasn't created while waiting.
          parameter = this.session.Parameters.FirstOrDefault(x => x.Identifier == name);
          if (parameter == null)
          {
            return this.CreateConfigForParameter(
              this.session,
              name,
              description,
              category,
              units);
          }
        }
      }

      // The cast throws InvalidCastException if the found parameter is not channel based;
      // parameters created by this class each carry exactly one channel.
      return ((ChannelBasedParameter)parameter).ChannelIds[0];
    }
  }
}
