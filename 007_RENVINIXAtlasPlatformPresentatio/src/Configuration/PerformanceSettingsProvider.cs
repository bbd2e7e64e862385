/*
 * Reads the performance settings stored under General/Performance and converts them into the
 * intervals and limits that displays and data requests use. Hz values become periods through
 * TimeSpanFromFrequency, the statistics level picks one of three fixed intervals, and the backfill
 * setting is turned from seconds into milliseconds. Every getter re-reads the configuration
 * service on each call, so nothing is cached here. Once Autofac has called Start, each
 * ConfigurationSaved event rebuilds all six maximum intervals and raises
 * MaximumUpdateIntervalsChanged, while SetSessionQueryLimit raises SessionQueryLimitChanged only
 * when its write reports success.
 */
using System;
using Autofac;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Configuration;
using RENVINIX.Atlas.Api.Presentation.Configuration;
using RENVINIX.Atlas.Api.Presentation.Displays;
using RENVINIX.Atlas.Platform.Properties;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Configuration
{
    /// <summary>
    /// An implementation of <see cref="IPerformanceSettingsProvider"/>
    /// </summary>
    internal sealed class PerformanceSettingsProvider : IPerformanceSettingsProvider, IStartable
    {
        #region Constants

        public static readonly int BackfillDataRequestDefaultIntervalSeconds = 3;

        /// <summary>
        /// The three fixed statistics intervals: High gives 1 s, Medium 2 s, and Low, along with
        /// any other level, 8 s.
        /// </summary>
        private static readonly TimeSpan StatisticsDataRequestsHighUpdateRate = TimeSpan.FromSeconds(1);

        private static readonly TimeSpan StatisticsDataRequestsMediumUpdateRate = TimeSpan.FromSeconds(2);

        private static readonly TimeSpan StatisticsDataRequestsLowUpdateRate = TimeSpan.FromSeconds(8);

        private const int SecondsToMilliseconds = 1000;

        #endregion

        #region Fields

        private readonly IConfigurationService configurationService;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates a new <see cref="PerformanceSettingsProvider"/>.
        /// </summary>
        /// <param name="configurationService">The configuration service.</param>
        public PerformanceSettingsProvider(IConfigurationService configurationService)
        {
            this.configurationService = configurationService;
        }

        #endregion

        #region Events

        /// <summary>
        /// Occurs when a setting regarding the maximum update intervals has been changed.
        /// </summary>
        public event EventHandler<MaximumUpdateIntervalsChangedEventArgs> MaximumUpdateIntervalsChanged;

        /// <summary>
        /// HandleConfigurationSaved does not raise this event; only SetSessionQueryLimit does.
        /// </summary>
        public event EventHandler<ValueChangedEventArgs<int>> SessionQueryLimitChanged;

        #endregion

        #region Methods

        /// <summary>
        /// Returns the configured maximum interval for backfill data requests.
        /// </summary>
        /// <returns>The configured maximum interval milliseconds.</returns>
        public int GetBackfillDataRequestsUpdateInterval()
        {
            // The stored value is a whole number of seconds; for example 3 becomes 3 * 1000 = 3000
            // ms. The result is an int of milliseconds, unlike the TimeSpan returned by the other
            // interval getters.
            configurationService.TryGetInt32Value(PlatformResources.ConfigurationGeneral, PlatformResources.ConfigurationSubCategoryPerformance, PlatformResources.ConfigurationUpdateRateLevelBackfillDataRequest, out int updateRateLevelInt);
            return updateRateLevelInt * SecondsToMilliseconds;
        }

        public RendererType GetRendererType()
        {
            // The stored int is cast to RendererType without range checking, so a number that
            // matches no member still comes back as a RendererType.
            configurationService.TryGetInt32Value(PlatformResources.ConfigurationGeneral, PlatformResources.ConfigurationSubCategoryPerformance, PlatformResources.ConfigurationRendererType, out int rendererType);
            return (RendererType)rendererType;
        }

        /// <summary>
        /// Returns the configured maximum interval for scatterplot data requests.
        /// </summary>
        /// <returns>The configured maximum interval.</returns>
        public TimeSpan GetScatterplotDataRequestsMaximumUpdateInterval()
        {
            configurationService.TryGetDoubleValue(PlatformResources.ConfigurationGeneral, PlatformResources.ConfigurationSubCategoryPerformance, PlatformResources.ConfigurationScatterplotDataRequestUpdateRateHz, out double frequency);
            return TimeSpanFromFrequency(frequency);
        }

        /// <summary>
        /// Returns the configured maximum interval for the scatterplot display refresh.
        /// </summary>
        /// <returns>The configured maximum interval.</returns>
        public TimeSpan GetScatterplotDisplayRefreshMaximumUpdateInterval()
        {
            configurationService.TryGetDoubleValue(PlatformResources.ConfigurationGeneral, PlatformResources.ConfigurationSubCategoryPerformance, PlatformResources.ConfigurationScatterplotRenderingUpdateRateHz, out double frequency);
            return TimeSpanFromFrequency(frequency);
        }

        public int GetSessionQueryLimit()
        {
            // Returned exactly as read, with no fallback or bounds.
            configurationService.TryGetInt32Value(PlatformResources.ConfigurationGeneral, PlatformResources.ConfigurationSubCategoryPerformance, PlatformResources.ConfigurationSessionQueryLimit, out int sessionQueryLimit);
            return sessionQueryLimit;
        }

        /// <summary>
        /// Returns the configured maximum interval for statistics data requests.
        /// </summary>
        /// <returns>The configured maximum interval.</returns>
        public TimeSpan GetStatisticsDataRequestsMaximumUpdateInterval()
        {
            // The stored integer is cast to UpdateRateLevel; a value matching neither High nor
            // Medium, including one outside the enum, falls to the 8 s Low interval.
            configurationService.TryGetInt32Value(PlatformResources.ConfigurationGeneral, PlatformResources.ConfigurationSubCategoryPerformance, PlatformResources.ConfigurationUpdateRateLevelStatisticsDataRequest, out int areaChartUpdateRateLevelInt);

            return GetStatisticsDataRequestsMaximumUpdateInterval((UpdateRateLevel)areaChartUpdateRateLevelInt);
        }

        /// <summary>
        /// Returns the configured maximum interval for waveform data requests.
        /// </summary>
        /// <returns>The configured maximum interval.</returns>
        public TimeSpan GetWaveformDataRequestsMaximumUpdateInterval()
        {
            configurationService.TryGetDoubleValue(PlatformResources.ConfigurationGeneral, PlatformResources.ConfigurationSubCategoryPerformance, PlatformResources.ConfigurationWaveformDataRequestUpdateRateHz, out double frequency);
            return TimeSpanFromFrequency(frequency);
        }

        /// <summary>
        /// Returns the configured maximum interval for the waveform refresh.
        /// </summary>
        /// <returns>The configured maximum interval.</returns>
        public TimeSpan GetWaveformDisplayRefreshMaximumUpdateInterval()
        {
            configurationService.TryGetDoubleValue(PlatformResources.ConfigurationGeneral, PlatformResources.ConfigurationSubCategoryPerformance, PlatformResources.ConfigurationWaveformRenderingUpdateRateHz, out double frequency);
            return TimeSpanFromFrequency(frequency);
        }

        public void SetSessionQueryLimit(int limit)
        {
            // WriteValue reports through its bool result whether the value was written; the event
            // carries the requested limit and is raised only when that result is true.
            bool value = configurationService.WriteValue(PlatformResources.ConfigurationGeneral, PlatformResources.ConfigurationSubCategoryPerformance, PlatformResources.ConfigurationSessionQueryLimit, limit, true);

            if(value)
            {
                SessionQueryLimitChanged?.Invoke(this, new ValueChangedEventArgs<int>(limit));
            }
        }

        public void Start()
        {
            // Autofac calls Start for IStartable components once the container is built; without
            // this subscription HandleConfigurationSaved never runs and
            // MaximumUpdateIntervalsChanged is never raised.
            configurationService.ConfigurationSaved += HandleConfigurationSaved;
        }

        private static TimeSpan GetStatisticsDataRequestsMaximumUpdateInterval(UpdateRateLevel updateRateLevel)
        {
            switch (updateRateLevel)
            {
                case UpdateRateLevel.High:
                    return StatisticsDataRequestsHighUpdateRate;

                case UpdateRateLevel.Medium:
                    return StatisticsDataRequestsMediumUpdateRate;

                default:
                    return StatisticsDataRequestsLowUpdateRate;
            }

        }

        /// <summary>
        /// Recomputes all six intervals after any save, whether or not a performance setting
        /// changed, and raises MaximumUpdateIntervalsChanged each time. The argument order must
        /// match the MaximumUpdateIntervals constructor; the backfill entry is the int millisecond
        /// value rather than a TimeSpan.
        /// </summary>
        private void HandleConfigurationSaved(object sender, EventArgs e)
        {
            var intervals = new MaximumUpdateIntervals(
                GetWaveformDataRequestsMaximumUpdateInterval(),
                GetBackfillDataRequestsUpdateInterval(),
                GetStatisticsDataRequestsMaximumUpdateInterval(),
                GetWaveformDisplayRefreshMaximumUpdateInterval(),
                GetScatterplotDataRequestsMaximumUpdateInterval(),
                GetScatterplotDisplayRefreshMaximumUpdateInterval()
            );

            MaximumUpdateIntervalsChanged?.Invoke(this, new MaximumUpdateIntervalsChangedEventArgs(intervals));
        }

        private static TimeSpan TimeSpanFromFrequency(double hz)
        {
            // For example, 4 Hz gives 250 ms. A value of 0 gives positive infinity, which is
            // returned as TimeSpan.MaxValue, as is any period too long for a TimeSpan.
            double milliseconds = 1000.0 / hz;
            // A negative frequency gives a negative interval, since only the upper bound is
            // checked.
            return milliseconds >= TimeSpan.MaxValue.TotalMilliseconds ? TimeSpan.MaxValue : TimeSpan.FromMilliseconds(milliseconds);
        }

        #endregion
    }
}
