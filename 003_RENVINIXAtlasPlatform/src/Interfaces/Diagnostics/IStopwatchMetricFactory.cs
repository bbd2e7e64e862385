/*
 * Creates a named stopwatch metric tied to a logger. formatArgs is a params array, so callers may
 * pass any number of values, including none.
 */
namespace RENVINIX.Atlas.Platform.Interfaces.Diagnostics
{
    using RENVINIX.Atlas.Api.Core.Diagnostics;
    using RENVINIX.Atlas.Api.Diagnostics;

    internal interface IStopwatchMetricFactory
    {
        IStopwatchMetric Create(ILogger logger, string name, params object[] formatArgs);
    }
}
