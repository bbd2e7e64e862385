/*
 * Supplies a recorder type for tests. CreateRecorder asks the recorders service for an instance by
 * the plugin's fixed type identifier and casts the result, so Initialise must have registered that
 * type first. The recorder's whole state rests on one field, the live client session: it is null
 * while idle and set while recording, so IsIdle, IsRecording and SessionKey all follow it.
 * StopRecording reads that field, so it expects StartRecording to have run before it.
 */
namespace RENVINIX.Atlas.Tests.Platform.Data;

using MESL.SqlRace.Domain;
using MESL.SqlRace.Enumerators;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Plugins;
using RENVINIX.Atlas.Api.Recorders;
using SELNEVO.Core;

/// <summary>
/// A recorder plugin as a plugin's module brings it (the program's test container registers it):
/// it registers its recorder type with the recorders service when the recorder plugin initialiser
/// starts it.
/// </summary>
internal sealed class TestRecorderPlugin : IAtlasRecorderPlugin
{
    /// <summary>
    /// Shared by Initialise and CreateRecorder; both must use the same identifier or the service
    /// has no registration to create from.
    /// </summary>
    public static readonly Guid RecorderTypeId = new("6a1f3c52-0b7e-4d8e-9a55-3c1d2b7e0f01");

    private readonly IRecordersService recordersService;

    public TestRecorderPlugin(IRecordersService recordersService) => this.recordersService = recordersService;

    public Guid Identifier => RecorderTypeId;

    public bool IsEnabled { get; set; } = true;

    public string Name => "Test recorder";

    public string DisplayName => this.Name;

    public string AssemblyFileVersion => "1.0.0.0";

    public string AssemblyVersion => "1.0.0.0";

    /// <summary>A recorder of this plugin, created by the program's recorders service.</summary>
    public static TestRecorder CreateRecorder() => (TestRecorder)ProgramServices.Resolve<IRecordersService>().CreateRecorder(RecorderTypeId);

    /// <summary>
    /// Until this runs, CreateRecorder finds nothing registered under the identifier.
    /// </summary>
    public void Initialise() => this.recordersService.Register<TestRecorder>(RecorderTypeId, this.Name);
}

/// <summary>
/// A minimal recorder on the program's RecorderBase: recording creates a live session in its
/// SQLite data source with a speed channel and writes one second of samples; stopping closes it.
/// </summary>
internal sealed class TestRecorder : RecorderBase
{
    /// <summary>
    /// Null while idle. IsIdle, IsRecording and SessionKey are all derived from it, so assigning it
    /// is what switches the reported state.
    /// </summary>
    private IClientSession live;

    public TestRecorder(ILogger logger, IRecorderBaseDependencies recorderBaseDependencies) : base(logger, recorderBaseDependencies)
    {
    }

    public override bool AutoRecordAvailable => false;

    public override bool AutoRecordEnabled { get; set; }

    public override bool Enabled { get; set; } = true;

    public override bool IsIdle => this.live == null;

    public override bool IsRecording => this.live != null;

    public override bool ManualRecordAvailable => true;

    public override string SessionIdentifierText { get; set; } = "Live 1";

    /// <summary>
    /// SessionKey.Empty whenever no live session exists.
    /// </summary>
    public override SessionKey SessionKey => this.live?.Session.Key ?? SessionKey.Empty;

    public override IDictionary<string, string> GetSettings() => new Dictionary<string, string>();

    public override void Initialise() => this.IsInitialised = true;

    public override void SetSQLRaceConnectionString()
    {
    }

    public override void StartRecording()
    {
        // Opens a new session on the recorder's connection string with a fresh key, the identifier
        // text and the current local time.
        this.live = SessionManager.CreateSessionManager().CreateSession(this.GetSQLRaceConnectionString(), SessionKey.NewKey(), this.SessionIdentifierText, DateTime.Now, "Session");
        var session = this.live.Session;
        var config = session.CreateConfiguration();
        // Named CONV_kph so the parameter below can refer to it by name.
        config.AddConversion(new RationalConversion("CONV_kph", "kph", "%5.2f", 0, 1, 0, 0, 0, 1));
        // The channel's interval argument, 100_000_000, matches the spacing of the timestamps
        // written in the loop below.
        config.AddChannel(new Channel(1, "vCar", 100_000_000, DataType.Float64, ChannelDataSourceType.RowData));
        // Ties the vCar channel to the CONV_kph conversion under the Chassis application, giving
        // the identifier vCar:Chassis.
        config.AddParameter(new Parameter("vCar:Chassis", "vCar", "Car speed", 400, 0, 350, 0, 0, 0xFFFFFFFF, 0, "CONV_kph", new List<string>(), 1, "Chassis"));
        // The configuration is committed before any lap or row data is added.
        config.Commit();
        session.LapCollection.Add(new Lap(SessionFiles.Start, 1, 0, "Out lap", false));
        // Ten samples spaced 100_000_000 apart from SessionFiles.Start. Sample i carries the value
        // i as a double, so the last one (value 9) sits at Start + 900_000_000.
        for (var i = 0; i < 10; i++)
        {
            session.AddRowData(SessionFiles.Start + i * 100_000_000L, new List<uint> { 1 }, BitConverter.GetBytes((double)i));
        }

        // The state changes only after the data is written, and the change is announced as Idle to
        // Recording.
        this.SubscribeToLiveSessionUpdateEvent();
        this.RecorderState = RecorderState.Recording;
        this.NotifyRecorderStateChanged(RecorderState.Idle, RecorderState.Recording);
    }

    public override void StopRecording()
    {
        // The base class's stop runs first, while the live session is still set.
        base.StopRecording();
        // The field is cleared before Close, so IsIdle and SessionKey already report idle by the
        // time the session closes.
        var closing = this.live;
        this.live = null;
        this.RecorderState = RecorderState.Idle;
        closing.Close();
        this.NotifyRecorderStateChanged(RecorderState.Recording, RecorderState.Idle);
    }

    public override bool ValidateConfiguration() => true;

    protected override void ForceStopRecorder()
    {
    }

    protected override bool IsBusy() => false;

    protected override bool IsRecordStopInProgress() => false;

    protected override bool ShutdownRecording(int timeout) => true;
}
