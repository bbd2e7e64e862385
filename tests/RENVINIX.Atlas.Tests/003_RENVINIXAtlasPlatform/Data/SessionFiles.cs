/*
 * Writes small, known sessions to SQLite-backed files for the tests to load, list, export or
 * record beside. Write builds the configuration first and commits it, then adds laps, samples and
 * events. It closes the session only when the session is not meant to stay live.
 */
namespace RENVINIX.Atlas.Tests.Platform.Data;

using MESL.SqlRace.Domain;
using MESL.SqlRace.Enumerators;
using SELNEVO.Core;

/// <summary>Writes session files with the session-data library's own API.</summary>
internal static class SessionFiles
{
    /// <summary>
    /// Times are in nanoseconds: Start is 1 s, lap two starts at 6 s, and End, at 10.9 s, is the
    /// last vCar sample.
    /// </summary>
    public const long Start = 1_000_000_000L;
    public const long LapTwoStart = Start + 5_000_000_000L;
    public const long End = Start + 9_900_000_000L;

    public static string NewFolder()
    {
        // Each call makes a new folder under the temp path, so tests never share files.
        var folder = Path.Combine(Path.GetTempPath(), "atlas-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        return folder;
    }

    public static string ConnectionString(string file) => $"DbEngine=SQLite;Data Source={file};Pooling=false;";

    /// <summary>
    /// Ten seconds, two laps: vCar at 10 Hz (value = sample index), nEngine at 2 Hz (value = 1000 + index),
    /// two events at 2 s and 7 s. A live session is left open, still recording.
    /// </summary>
    public static (string File, SessionKey Key) Write(string folder, string identifier = "Run 1", string file = null, bool live = false)
    {
        // Without a file, the name comes from the identifier: Run 1 gives Run_1.ssn2.
        file ??= Path.Combine(folder, identifier.Replace(' ', '_') + ".ssn2");
        var key = SessionKey.NewKey();
        var manager = SessionManager.CreateSessionManager();
        var client = manager.CreateSession(ConnectionString(file), key, identifier, new DateTime(2026, 12, 13), "Session");
        var session = client.Session;

        var config = session.CreateConfiguration();
        config.AddGroup(new ApplicationGroup("Chassis", "Chassis", new List<string> { "Speeds" }));
        config.AddParameterGroup(new ParameterGroup("Speeds", "Speeds"));
        config.AddConversion(new RationalConversion("CONV_kph", "kph", "%5.2f", 0, 1, 0, 0, 0, 1));
        // Channel intervals are in nanoseconds: 100 ms for vCar (10 Hz) and 500 ms for nEngine (2
        // Hz).
        config.AddChannel(new Channel(1, "vCar", 100_000_000, DataType.Float64, ChannelDataSourceType.RowData));
        config.AddChannel(new Channel(2, "nEngine", 500_000_000, DataType.Float64, ChannelDataSourceType.RowData));
        config.AddParameter(new Parameter("vCar:Chassis", "vCar", "Car speed", 400, 0, 350, 0, 0, 0xFFFFFFFF, 0, "CONV_kph", new List<string> { "Speeds" }, 1, "Chassis"));
        config.AddParameter(new Parameter("nEngine:Chassis", "nEngine", "Engine speed", 20000, 0, 18000, 0, 0, 0xFFFFFFFF, 0, "CONV_kph", new List<string> { "Speeds" }, 2, "Chassis"));
        config.AddEventDefinitions(new[] { new EventDefinition(7, "Pit limiter", EventPriorityType.High, new List<string> { "CONV_kph" }, "Chassis") });
        config.Commit();

        session.LapCollection.Add(new Lap(Start, 1, 0, "Out lap", false));
        for (var i = 0; i < 100; i++)
        {
            var time = Start + i * 100_000_000L;
            // At i = 50 the time reaches LapTwoStart, and the second lap is added.
            if (time == LapTwoStart)
            {
                session.LapCollection.Add(new Lap(LapTwoStart, 2, 0, "Lap 2", true));
            }

            session.AddRowData(time, new List<uint> { 1 }, BitConverter.GetBytes((double)i));
            if (i % 5 == 0)
            {
                // nEngine takes every fifth time, with value 1000 + i / 5 in integer division; for
                // example, i = 15 gives 1003.
                session.AddRowData(time, new List<uint> { 2 }, BitConverter.GetBytes(1000.0 + i / 5));
            }
        }

        session.Events.AddEventData(7, "Chassis", Start + 2_000_000_000L, new List<double> { 1 }, false, "on");
        session.Events.AddEventData(7, "Chassis", Start + 7_000_000_000L, new List<double> { 0 }, false, "off");
        // A live session returns with its data not ended and its client still open.
        if (live)
        {
            return (file, key);
        }

        session.EndData();
        client.Close();
        return (file, key);
    }
}
