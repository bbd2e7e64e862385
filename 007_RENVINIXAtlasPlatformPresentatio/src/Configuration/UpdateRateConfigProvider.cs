/*
 * Reads the display update-rate level from configuration and turns it into a pair of minimum and
 * maximum update intervals for displays. GetRefreshRates does the lookup and mapping on demand.
 * After Start has attached to the configuration service's save event, every save recomputes the
 * pair and raises UpdateRateConfigurationChanged with it. Before Start runs, saves are not
 * observed.
 */
using System;
using Autofac;
using RENVINIX.Atlas.Api.Configuration;
using RENVINIX.Atlas.Api.Extensions;
using RENVINIX.Atlas.Api.Presentation.CommonDisplayProperties;
using RENVINIX.Atlas.Api.Presentation.Configuration;
using RENVINIX.Atlas.Api.Presentation.Displays;
using RENVINIX.Atlas.Api.Presentation.Extensions;
using RENVINIX.Atlas.Platform.Properties;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Configuration
{
    internal sealed class UpdateRateConfigProvider : IUpdateRateConfigProvider, IStartable
    {
        private readonly IConfigurationService configurationService;

        public UpdateRateConfigProvider(IConfigurationService configurationService)
        {
            this.configurationService = configurationService;
        }

        public event EventHandler<MaximumUpdateRateLevelChangedEventArgs> UpdateRateConfigurationChanged;

        public void Start()
        {
            // Each configuration save causes one fresh lookup and one event. Nothing here compares
            // the new intervals with the old ones, so listeners can receive unchanged values.
            this.configurationService.ConfigurationSaved += this.HandleConfigurationSaved;
        }

        public MaximumUpdateInterval GetRefreshRates()
        {
            this.configurationService.TryGetInt32Value(PlatformResources.ConfigurationGeneral, PlatformResources.ConfigurationWorkbook, PlatformResources.ConfigurationDisplayUpdateRateLevel, out var updateRateLevelValue);
            // The stored integer is cast straight to UpdateRateLevel. GenerateRates then decides
            // the intervals from that value.
            return GenerateRates((UpdateRateLevel)updateRateLevelValue);
        }

        private static MaximumUpdateInterval GenerateRates(UpdateRateLevel updateRateLevel)
        {
            TimeSpan minimumUpdateInterval;
            TimeSpan maximumUpdateInterval;

            // Only High and Medium are matched explicitly. Any other value, including integers
            // with no named UpdateRateLevel, falls through to the last branch, which pairs Rate1
            // with Rate4.
            if (updateRateLevel == UpdateRateLevel.High)
            {
                minimumUpdateInterval = DisplayPropertyOptions.AutoDataRefreshRatesHz.Rate4.ConvertToTimeSpan();
                maximumUpdateInterval = DisplayPropertyOptions.AutoDataRefreshRatesHz.Rate10.ConvertToTimeSpan();
            }
            else if (updateRateLevel == UpdateRateLevel.Medium)
            {
                minimumUpdateInterval = DisplayPropertyOptions.AutoDataRefreshRatesHz.Rate2.ConvertToTimeSpan();
                maximumUpdateInterval = DisplayPropertyOptions.AutoDataRefreshRatesHz.Rate4.ConvertToTimeSpan();
            }
            else
            {
                minimumUpdateInterval = DisplayPropertyOptions.AutoDataRefreshRatesHz.Rate1.ConvertToTimeSpan();
                maximumUpdateInterval = DisplayPropertyOptions.AutoDataRefreshRatesHz.Rate4.ConvertToTimeSpan();
            }

            var maximumUpdateRate = new MaximumUpdateInterval(minimumUpdateInterval, maximumUpdateInterval);

            return maximumUpdateRate;
        }

        private void HandleConfigurationSaved(object sender, EventArgs e)
        {
            // The configuration is read again here rather than taken from the event arguments, so
            // the event always reflects the stored value at the time of the save.
            var maximumUpdateIntervals = this.GetRefreshRates();

            this.UpdateRateConfigurationChanged?.Invoke(this, new MaximumUpdateRateLevelChangedEventArgs(maximumUpdateIntervals));
        }
    }
}
