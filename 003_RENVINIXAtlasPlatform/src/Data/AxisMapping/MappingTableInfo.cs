/*
 * Pairs a mapping table array with the version the store gave it, so a holder can check whether
 * its snapshot is still the stored one.
 */
using RENVINIX.Atlas.Platform.Interfaces.Data;

namespace RENVINIX.Atlas.Platform.Data.AxisMapping
{
    internal class MappingTableInfo
    {
        public MappingTableInfo(IMappingTable[] tables, int version)
        {
            Tables = tables;
            Version = version;
        }
        public IMappingTable[] Tables { get; set; }
        public int Version { get; set; }
        public int Length => Tables.Length;
    }
}
