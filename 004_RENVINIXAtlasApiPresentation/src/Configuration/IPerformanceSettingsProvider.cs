using System;

using RENVINIX.Atlas.Api.Configuration;

namespace RENVINIX.Atlas.Api.Presentation.Configuration
{
    /// <summary>
    /// Application Performance settings that emit events when they change
    /// </summary>
    public interface IPerformanceSettingsProvider
    {
        /// <summary>
        /// Provides an event that files when one of the "MaxUpdateIntervals" Changed.
        /// </summary>
        event EventHandler<MaximumUpdateIntervalsChangedEventArgs> MaximumUpdateIntervalsChanged;

        /// <summary>
        /// Provides an event that files when SessionQueryLimit is Changed.
        /// </summary>
        event EventHandler<ValueChangedEventArgs<int>> SessionQueryLimitChanged;

        /// <summary>
        /// Gets the interval for back fill data requests in m/sec
        /// </summary>
        /// <returns>Sampling interval of backFill data. </returns>
        int GetBackfillDataRequestsUpdateInterval();

        /// <summary>
        /// Gets the renderer type
        /// </summary>
        /// <returns>Type of renderer.</returns>
        RendererType GetRendererType();

        /// <summary>
        /// Gets the maximum interval for scatterplot data requests
        /// </summary>
        /// <returns>Time interval.</returns>
        TimeSpan GetScatterplotDataRequestsMaximumUpdateInterval();

        /// <summary>
        /// Gets the maximum interval for scatterplot display refresh
        /// </summary>
        /// <returns>Interval for refresh rate.</returns>
        TimeSpan GetScatterplotDisplayRefreshMaximumUpdateInterval();

        /// <summary>
        /// Gets the maximum interval for statistics data requests
        /// </summary>
        /// <returns>Statistic data request interval.</returns>
        TimeSpan GetStatisticsDataRequestsMaximumUpdateInterval();

        /// <summary>
        /// Gets the maximum interval for waveform data requests
        /// </summary>
        /// <returns>Wave form data request interval.</returns>
        TimeSpan GetWaveformDataRequestsMaximumUpdateInterval();

        /// <summary>
        /// Gets the maximum interval for waveform display refresh
        /// </summary>
        /// <returns>Refresh rate of waveform.</returns>
        TimeSpan GetWaveformDisplayRefreshMaximumUpdateInterval();

        /// <summary>
        /// Gets the stored session query limit. This controls the maximum amount of rows returns from lookups that use Atlas's OData client.
        /// </summary>
        /// <returns>Session query limit.</returns>
        int GetSessionQueryLimit();

        /// <summary>
        /// Stores the session query limit. This controls the maximum amount of rows returns from lookups that use Atlas's OData client.
        /// </summary>
        /// <param name="limit">Session query limit.</param>
        void SetSessionQueryLimit(int limit);
    }
}
