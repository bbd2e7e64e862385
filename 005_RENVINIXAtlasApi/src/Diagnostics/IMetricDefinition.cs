/*
 * Identifies a metric by name and category, with a description and an event-logging flag.
 */
namespace RENVINIX.Atlas.Api.Diagnostics
{
    public interface IMetricDefinition
    {
        string Category { get; }

        string Description { get; }

        bool EventEnabled { get; }

        string Name { get; }
    }
}
