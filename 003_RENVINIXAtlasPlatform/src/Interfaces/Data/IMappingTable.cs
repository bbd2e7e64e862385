/*
 * Describes a mutable mapping table with a time range and lap start and end times. It takes
 * absolute values and links to its previous and next tables. It is kept current through a function
 * that maps two long values to an x-axis mapping output result, and AsImmutable returns an
 * ImmutableMappingTable.
 */
using RENVINIX.Atlas.Api.AxisMapping;
using System.Collections.Immutable;

namespace RENVINIX.Atlas.Platform.Interfaces.Data;

internal interface IMappingTable
{
    long EndTime { get; }
    bool HasData { get; }
    bool IsFirstLapInSession { get; }
    long LapEndTime { get; }
    long LapStartTime { get; }
    long StartTime { get; }

    ImmutableMappingTable AsImmutable();
    bool EnsureMappingTableIsUpToDate(Func<long, long, XAxisMappingOutputResult> getXAxisMappingOutputOverRange, out bool isUpdated);
    /// <summary>
    /// Calling this with no argument clears the contents, because clearContents defaults to true.
    /// </summary>
    void ForceRefresh(bool clearContents = true);
    void UpdateAbsoluteValues(double? firstAbsolute, double? lastAbsolute, bool? lapValuesHasNotReset, bool? isLapWithPositionJump, bool isFirstLapInSession);
    bool UpdateMappingsIfNecessary(Func<long, long, XAxisMappingOutputResult> getXAxisMappingOutputOverRange, out bool isUpdated);
    void UpdateNextTableInfo(double nextTableLapStartAbsoluteValue, long nextTableLapStartTimestamp, double nextTableFirstAbsoluteValue, long nextTableFirstTimestamp);
    void UpdatePreviousTableInfo(double prevTableLastAbsoluteValue, long prevTableLastTimestamp);
    bool UpdateTimeRange(long startTime, long endTime);
}
