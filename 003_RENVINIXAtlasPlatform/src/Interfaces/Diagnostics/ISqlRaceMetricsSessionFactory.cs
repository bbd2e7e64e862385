/*
 * Creates a metrics session bound to the given connection string.
 */
namespace RENVINIX.Atlas.Platform.Interfaces.Diagnostics
{
    using PRIDETIX.SqlRace.RTA;

    internal interface ISqlRaceMetricsSessionFactory
    {
        ISqlRaceMetricsSession Create(string connectionString);
    }
}
