namespace RENVINIX.Atlas.Platform.Diagnostics.AppInsights;

// Define an interface that represents 'metric' notion in the app Insight.
// NOTE: there are two definitions of the 'metric' in AI
// 1. AI 'pre-defined' metric which is implemented by providing manual lease and refresh (clashes with the way
//	 we provide the collector) and also suppose to be used for variables the values of which keep changing (eg CPU, RAM).
//	 This metric notation is represented by the SimpleMetric class.
// 2. Custom metric is also available in AI which is dedicated to collect a number of measurements.
// This notation became part of the ITelemetryMetric interface through the ITelemetryClient facade. 
public interface ITelemetryMetric
{
    string Name { get; }
    void Shutdown();
    /// <summary>
    /// Records one measurement value for this metric.
    /// </summary>
    void TrackValue(double value);
    /// <summary>
    /// Attaches string key-value properties alongside the tracked values.
    /// </summary>
    void TrackAdditionalInformation(Dictionary<string, string> additionalInformation);
}
