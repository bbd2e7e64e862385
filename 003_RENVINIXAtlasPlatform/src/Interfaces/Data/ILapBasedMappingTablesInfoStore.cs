/*
 * Stores mapping table info for each composite session identifier, set from arrays of mapping
 * tables by add and update calls. Every call returns a bool. Get and remove return the info
 * through an out parameter, and flagged removal takes the current info and a list of indexes.
 */
using RENVINIX.Atlas.Api.Core.Sessions;
using RENVINIX.Atlas.Platform.Data.AxisMapping;

namespace RENVINIX.Atlas.Platform.Interfaces.Data;

internal interface ILapBasedMappingTablesInfoStore
{
    bool TryGetValue(CompositeSessionIdentifier identifier, out MappingTableInfo info);

    bool TryRemove(CompositeSessionIdentifier identifier, out MappingTableInfo info);

    bool TryAdd(CompositeSessionIdentifier identifier, IMappingTable[] tables);

    bool TryUpdate(CompositeSessionIdentifier identifier, IMappingTable[] newValue);

    bool TryRemoveFlaggedMappingTables(
        CompositeSessionIdentifier compositeSessionInstanceIdentifier,
        MappingTableInfo mappingTableInfo,
        IList<int> indexesToRemove);
}
