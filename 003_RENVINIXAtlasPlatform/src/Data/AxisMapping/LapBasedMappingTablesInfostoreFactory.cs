/*
 * Creates a new LapBasedMappingTablesInfoStore on each call, so each caller gets its own entries
 * and version counter.
 */
using RENVINIX.Atlas.Platform.Interfaces.Data;

namespace RENVINIX.Atlas.Platform.Data.AxisMapping
{
    internal class LapBasedMappingTablesInfoStoreFactory : ILapBasedMappingTablesInfoStoreFactory
    {
        public ILapBasedMappingTablesInfoStore Create() => new LapBasedMappingTablesInfoStore();
    }
}
