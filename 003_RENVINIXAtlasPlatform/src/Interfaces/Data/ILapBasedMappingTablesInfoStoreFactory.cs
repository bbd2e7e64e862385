/*
 * Creates a new lap-based mapping tables info store through one Create call.
 */
namespace RENVINIX.Atlas.Platform.Interfaces.Data;

internal interface ILapBasedMappingTablesInfoStoreFactory
{
    ILapBasedMappingTablesInfoStore Create();
}
