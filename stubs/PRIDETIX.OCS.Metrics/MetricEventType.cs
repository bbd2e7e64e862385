// Stands in for the outside library PRIDETIX.OCS.Metrics (MetricEventType): working replacement.
namespace PRIDETIX.OCS.Metrics
{
    /// <summary>The kind of a metric event record.</summary>
    public enum MetricEventType
    {
        ExecutionTime = 0,
        Error = 1,
    }
}
