/*
 * Metric definition for counters that adds a units label.
 */
namespace RENVINIX.Atlas.Api.Diagnostics
{
    public interface IMetricCounterDefinition : IMetricDefinition
    {
        string Units { get; }
    }
}
