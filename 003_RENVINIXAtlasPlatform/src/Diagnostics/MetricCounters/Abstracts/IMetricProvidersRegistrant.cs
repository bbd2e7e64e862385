/*
 * Registers metric providers and returns the registered ones as a read-only list.
 */
namespace RENVINIX.Atlas.Platform.Diagnostics.MetricCounters.Abstracts;

public interface IMetricProvidersRegistrant
{
    IReadOnlyList<IMetricProvider> GetRegisteredProviders();
    void Register();
}
