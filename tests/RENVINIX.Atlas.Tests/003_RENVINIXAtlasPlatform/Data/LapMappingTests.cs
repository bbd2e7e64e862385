/*
 * Checks how a range in the primary session of a compare set converts to a range in the compared
 * session under a distance-like x-axis mapping. The cases cover lap comparison, auto-fit, manual
 * offsets, promotion to primary and a missing lap. CompareByLap loads two sessions into one set,
 * sets the compare mode and builds the mapping into the three fields. Convert reads those fields,
 * so CompareByLap must run first. Convert always converts 1.5 s to 2.5 s of the primary and
 * reports the result in seconds from Start. The last test uses a time axis alone, with no set.
 */
namespace RENVINIX.Atlas.Tests.Platform.Data;

using RENVINIX.Atlas.Api.AxisMapping;
using RENVINIX.Atlas.Api.Data;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Platform.AxisMapping;

public class LapMappingTests
{
    /// <summary>
    /// One second in the timestamps' units.
    /// </summary>
    private const long Second = 1_000_000_000L;

    private ICompositeSessionContainerController set;
    private ICompositeSessionController compare;
    private IXAxisMappingInstance mapping;

    /// <summary>
    /// Two sessions as SessionFiles writes them in one compare set, mapped by vCar (which counts
    /// up ten a second: a stand-in for distance), the second compared by the lap given (none: as loaded).
    /// </summary>
    private async Task CompareByLap(short? lap)
    {
        var folder = SessionFiles.NewFolder();
        var primary = await ProgramServices.LoadFileAsync(SessionFiles.Write(folder, "Run 1").File);
        var sessions = ProgramServices.Resolve<ISessionService>();
        // The primary's key gives the set controller into which the second session is loaded.
        this.set = sessions.GetCompositeSessionContainerController(primary.Key);
        var (file, key) = SessionFiles.Write(folder, "Run 2");
        this.compare = await ProgramServices.LoadFileAsync(file, this.set);
        if (lap != null)
        {
            // When GetLap finds no lap it returns null, and 99 is passed as the lap id instead.
            sessions.SetSessionCompareMode(this.set.InstanceIdentifier, this.compare.InstanceIdentifier, SessionCompareMode.SingleLap, key, this.compare.GetLap(lap.Value)?.LapId ?? 99);
        }

        // Built on SpeedCount, which turns vCar into the distance values used for mapping.
        var adapter = ProgramServices.Resolve<IXAxisMappingAdapterFactory>().Create(Guid.NewGuid(), new SpeedCount(), "Distance", true);
        this.mapping = ProgramServices.Resolve<IXAxisMappingInstanceFactory>().Create(adapter, this.set);
    }

    /// <summary>The compared session's range (seconds from its start) for 1.5 s to 2.5 s into the primary's lap 1.</summary>
    private (double Start, double End) Convert()
    {
        // Primary range from Start + 1.5 s to Start + 2.5 s.
        var ranges = ProgramServices.Resolve<IGenericXAxisConversionService>().ConvertPrimarySessionRangeToSecondarySessionRanges(
            new DataRange(SessionFiles.Start + 3 * Second / 2, SessionFiles.Start + 5 * Second / 2), this.compare.Key, this.mapping);
        // Exactly one compared range is expected.
        var range = Assert.Single(ranges);
        // Both ends are given in seconds from Start as doubles.
        return ((range.Start - SessionFiles.Start) / (double)Second, (range.End - SessionFiles.Start) / (double)Second);
    }

    [Fact]
    public async Task ARangeInThePrimarysLapMapsToTheSameDistanceIntoTheComparedLap()
    {
        await this.CompareByLap(2);
        // With auto-fit off, the compared range is not scaled to lap 2's length.
        this.set.SetAutoFitLaps(this.compare.Key, false);

        // 15 to 25 units into lap 1; the compared lap 2 starts at 5 s.
        Assert.Equal((6.5, 7.5), this.Convert());
    }

    [Fact]
    public async Task AutoFitScalesTheDistanceToTheComparedLapsLengthOnlyWithinTheLimit()
    {
        await this.CompareByLap(2);
        this.set.SetAutoFitLaps(this.compare.Key, true);

        // Lap 1 covers 50 units, lap 2 49 (2 % shorter): 15 and 25 units become 14.7 and 24.5.
        this.set.SetAutoFitLimit(this.compare.Key, 5);
        Assert.Equal((6.47, 7.45), this.Convert());
        // A 1 % limit is below the 2 % length difference, so no scaling is applied and the
        // unscaled 6.5 and 7.5 come back.
        this.set.SetAutoFitLimit(this.compare.Key, 1);
        Assert.Equal((6.5, 7.5), this.Convert());
    }

    [Fact]
    public async Task AManualOffsetMovesTheComparedRangeByItsDistance()
    {
        await this.CompareByLap(2);
        this.set.SetAutoFitLaps(this.compare.Key, false);

        // An offset of 10 moves the range one second later at ten units a second: 6.5 becomes 7.5.
        this.set.SetOffsets(this.compare.InstanceIdentifier, 0, 10);
        Assert.Equal((7.5, 8.5), this.Convert());
    }

    [Fact]
    public async Task AsLoadedTheComparedSessionFollowsTheWholeSessionShiftedByItsOffset()
    {
        await this.CompareByLap(null);

        this.set.SetOffsets(this.compare.InstanceIdentifier, 0, 10);
        // With no lap mode the whole session is mapped, so 1.5 + 1 = 2.5 and 2.5 + 1 = 3.5.
        Assert.Equal((2.5, 3.5), this.Convert());
    }

    [Fact]
    public async Task TheComparedSessionPromotedToPrimaryDropsItsOffset()
    {
        await this.CompareByLap(null);
        this.set.SetOffsets(this.compare.InstanceIdentifier, 0, 10);

        // After promotion the set's target key is the primary itself, so the range maps onto
        // itself and the offset is reset to zero.
        ProgramServices.Resolve<ISessionService>().SetPrimaryCompositeSession(this.set.InstanceIdentifier, this.compare.InstanceIdentifier);
        Assert.Same(this.compare, this.set.PrimaryCompositeSession);
        Assert.Equal(ManualOffset.Zero, this.compare.ManualOffset);
        Assert.Equal((1.5, 2.5), this.Convert());
    }

    [Fact]
    public async Task WithoutTheComparedLapThePrimaryRangeIsKept()
    {
        // Lap 3 is not found, so the fallback lap id is set, and the range comes back as the
        // primary's.
        await this.CompareByLap(3);

        Assert.Equal((1.5, 2.5), this.Convert());
    }

    [Fact]
    public void OnATimeAxisARelativeMovementIsTheElapsedTime()
    {
        var adapter = ProgramServices.Resolve<IXAxisMappingAdapterFactory>().Create(Guid.NewGuid(), new TimeAxis(), "Time", true);
        // No set is given; the time axis is checked on its own.
        var time = ProgramServices.Resolve<IXAxisMappingInstanceFactory>().Create(adapter, null);

        // Moving 2 s from Start gives 2 s in timestamp units.
        Assert.Equal(2.0 * Second, time.GetValueFromRelativeMovement(null, SessionFiles.Start, 2 * Second));
    }

    /// <summary>
    /// Mapping with no inputs that returns null from Map and GetAxis; it serves only to build the
    /// time-axis instance above.
    /// </summary>
    private sealed class TimeAxis : IXAxisMapping
    {
        public event EventHandler ConfigurationChanged;

        public IXAxisMappingConfigurationView ConfigurationView => null;

        public IReadOnlyList<IXAxisMappingParameterInput> ParameterInputs { get; } = Array.Empty<IXAxisMappingParameterInput>();

        public IAxis GetAxis() => null;

        public XAxisMappingOutput Map(IXAxisMappingInput input) => null;

        /// <summary>
        /// Clears the event's subscribers.
        /// </summary>
        public void Dispose() => this.ConfigurationChanged = null;
    }

    /// <summary>
    /// Maps vCar, read under the alias v, to x values. When ShouldOffsetToZero is set, the values
    /// are shifted so that the first sample is zero.
    /// </summary>
    private sealed class SpeedCount : IXAxisMapping
    {
        public event EventHandler ConfigurationChanged;

        public IXAxisMappingConfigurationView ConfigurationView => null;

        public IReadOnlyList<IXAxisMappingParameterInput> ParameterInputs { get; } = new[] { new Input() };

        public IAxis GetAxis() => null;

        public XAxisMappingOutput Map(IXAxisMappingInput input)
        {
            var samples = input.AliasedSamples["v"];
            // With an empty sample array the shift is 0. For example, samples 50, 51 and 52 with
            // the offset become 0, 1 and 2.
            var start = input.ShouldOffsetToZero && samples.Length > 0 ? samples[0] : 0;
            // LastRawValue is the last unshifted sample, or 0 when there are none.
            return new XAxisMappingOutput { Timestamps = input.Timestamps, Values = samples.Select(v => v - start).ToArray(), LastRawValue = samples.LastOrDefault() };
        }

        public void Dispose() => this.ConfigurationChanged = null;

        /// <summary>
        /// Binds the alias v to vCar:Chassis.
        /// </summary>
        private sealed class Input : IXAxisMappingParameterInput
        {
            public string Alias => "v";

            public string ParameterIdentifier { get; set; } = "vCar:Chassis";
        }
    }
}
