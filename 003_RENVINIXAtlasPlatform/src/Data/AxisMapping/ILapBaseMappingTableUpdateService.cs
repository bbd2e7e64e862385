using RENVINIX.Atlas.Api.Data.Sessions;

namespace RENVINIX.Atlas.Platform.Data.AxisMapping;

/// <summary>
/// A false result means background work is still pending, so callers may need to call again.
/// </summary>
internal interface ILapBaseMappingTableUpdateService
{
    // Return true if background processing is completed.
    bool EnsureUpToDate(MappingTableInfo mappingTableInfo, ICompositeSessionController compositeSession, bool backfillUpdateTimerEnabled);
}
