/*
 * Backs the general performance settings page: seven values covering renderer type, backfill,
 * statistics, waveform and scatterplot update rates, all persisted under the General category's
 * performance subcategory with a final write argument of true. Each setter relies on SetProperty
 * and writes to the configuration service only when the value changes, storing enum values as
 * their integers. LoadConfiguration reads every value and assigns it through its setter, so any
 * loaded value that differs from the field's current value is written back. The backfill setting
 * also gets a registered default, taken from PerformanceSettingsProvider when the model is built.
 */
using System;
using System.Collections.Generic;
using RENVINIX.Atlas.Api.Configuration;
using RENVINIX.Atlas.Api.Presentation.ViewModels;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Configuration;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Properties;
using RENVINIX.Atlas.Platform.Properties;


namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Configuration
{
    using Api;

    internal sealed class GeneralPerformanceViewModel : ConfigurationViewModelBase, IGeneralPerformanceViewModel
    {
        #region Private fields

        /// <summary>
        /// Captured once in the constructor; InitialiseDefaults registers it as the default for the
        /// backfill setting.
        /// </summary>
        private readonly int backfillDataRequestDefaultIntervalSeconds;

        private int selectedBackfillDataRequestUpdateRate;
        private RendererType selectedRendererType;
        private double selectedScatterplotDataRequestUpdateRateHz;
        private double selectedScatterplotRenderingUpdateRateHz;
        private UpdateRateLevel selectedStatisticsDataRequestUpdateRateLevel;
        private double selectedWaveformDataRequestUpdateRateHz;
        private double selectedWaveformRenderingUpdateRateHz;

        #endregion Private fields

        /// <summary>
        /// Pairs of display label and renderer type, in the order listed here, for choosing the
        /// renderer.
        /// </summary>
        public IEnumerable<Tuple<string, RendererType>> RendererTypes { get; } = new[]
        {
            Tuple.Create(PresentationResources.HardwareRendererBitmap, RendererType.HardwareAccelerationBitmap),
            Tuple.Create(PresentationResources.SoftwareRenderer, RendererType.Software),
            Tuple.Create(PresentationResources.HardwareRendererDirectX, RendererType.HardwareAccelerationDirectX)
        };

        public GeneralPerformanceViewModel(IConfigurationService configurationService) : base(configurationService)
        {
            // Assigned before Initialise so the value is in place if InitialiseDefaults runs as
            // part of it.
            backfillDataRequestDefaultIntervalSeconds = PerformanceSettingsProvider.BackfillDataRequestDefaultIntervalSeconds;

            Initialise();
        }

        public int SelectedBackfillDataRequestUpdateRate
        {
            get => selectedBackfillDataRequestUpdateRate;
            set
            {
                // Only a real change is persisted; assigning the current value writes nothing.
                if (SetProperty(ref selectedBackfillDataRequestUpdateRate, value))
                {
                    WriteValue(PlatformResources.ConfigurationUpdateRateLevelBackfillDataRequest, selectedBackfillDataRequestUpdateRate);
                }
            }
        }

        public RendererType SelectedRendererType
        {
            get => selectedRendererType;
            set
            {
                if (SetProperty(ref selectedRendererType, value))
                {
                    // Stored as the enum's underlying integer, which LoadConfiguration turns back
                    // into a RendererType.
                    WriteValue(PlatformResources.ConfigurationRendererType, (int) selectedRendererType);
                }
            }
        }

        public double SelectedScatterplotDataRequestUpdateRateHz
        {
            get => selectedScatterplotDataRequestUpdateRateHz;
            set
            {
                if (SetProperty(ref selectedScatterplotDataRequestUpdateRateHz, value))
                {
                    WriteValue(PlatformResources.ConfigurationScatterplotDataRequestUpdateRateHz, selectedScatterplotDataRequestUpdateRateHz);
                }
            }
        }

        public double SelectedScatterplotRenderingUpdateRateHz
        {
            get => selectedScatterplotRenderingUpdateRateHz;
            set
            {
                if (SetProperty(ref selectedScatterplotRenderingUpdateRateHz, value))
                {
                    WriteValue(PlatformResources.ConfigurationScatterplotRenderingUpdateRateHz, selectedScatterplotRenderingUpdateRateHz);
                }
            }
        }

        public UpdateRateLevel SelectedStatisticsDataRequestUpdateRateLevel
        {
            get => selectedStatisticsDataRequestUpdateRateLevel;
            set
            {
                if (SetProperty(ref selectedStatisticsDataRequestUpdateRateLevel, value))
                {
                    WriteValue(PlatformResources.ConfigurationUpdateRateLevelStatisticsDataRequest, (int) selectedStatisticsDataRequestUpdateRateLevel);
                }
            }
        }

        public double SelectedWaveformDataRequestUpdateRateHz
        {
            get => selectedWaveformDataRequestUpdateRateHz;
            set
            {
                if (SetProperty(ref selectedWaveformDataRequestUpdateRateHz, value))
                {
                    WriteValue(PlatformResources.ConfigurationWaveformDataRequestUpdateRateHz, selectedWaveformDataRequestUpdateRateHz);
                }
            }
        }

        public double SelectedWaveformRenderingUpdateRateHz
        {
            get => selectedWaveformRenderingUpdateRateHz;
            set
            {
                if (SetProperty(ref selectedWaveformRenderingUpdateRateHz, value))
                {
                    WriteValue(PlatformResources.ConfigurationWaveformRenderingUpdateRateHz, selectedWaveformRenderingUpdateRateHz);
                }
            }
        }

        protected override void InitialiseDefaults()
        {
            // Base defaults are registered first, then the backfill default is added on top.
            base.InitialiseDefaults();

            ConfigurationService.RegisterDefaultValue(PlatformResources.ConfigurationGeneral, PlatformResources.ConfigurationSubCategoryPerformance,
                PlatformResources.ConfigurationUpdateRateLevelBackfillDataRequest, backfillDataRequestDefaultIntervalSeconds, true);
        }

        protected override void LoadConfiguration()
        {
            // The TryGet results are ignored: each value is taken from the out variable whether or
            // not the read succeeded.
            ConfigurationService.TryGetDoubleValue(PlatformResources.ConfigurationGeneral, PlatformResources.ConfigurationSubCategoryPerformance,
                PlatformResources.ConfigurationWaveformDataRequestUpdateRateHz, out double updateRate);
            SelectedWaveformDataRequestUpdateRateHz = updateRate;

            ConfigurationService.TryGetInt32Value(PlatformResources.ConfigurationGeneral, PlatformResources.ConfigurationSubCategoryPerformance,
                PlatformResources.ConfigurationUpdateRateLevelBackfillDataRequest, out int updateRateLevel);
            // Going through the setter means a value differing from the field is persisted again;
            // on a fresh model the field starts at 0, so a stored 0 writes nothing while a stored
            // 5 is written back.
            SelectedBackfillDataRequestUpdateRate = updateRateLevel;

            // The same local is reused for the statistics level, overwritten by this read.
            ConfigurationService.TryGetInt32Value(PlatformResources.ConfigurationGeneral, PlatformResources.ConfigurationSubCategoryPerformance,
                PlatformResources.ConfigurationUpdateRateLevelStatisticsDataRequest, out updateRateLevel);
            // The integer is converted to its decimal text and parsed back as an UpdateRateLevel,
            // so a stored 2 becomes the level whose value is 2.
            SelectedStatisticsDataRequestUpdateRateLevel = (UpdateRateLevel) Enum.Parse(typeof(UpdateRateLevel), updateRateLevel.ToString());

            ConfigurationService.TryGetDoubleValue(PlatformResources.ConfigurationGeneral, PlatformResources.ConfigurationSubCategoryPerformance,
                PlatformResources.ConfigurationWaveformRenderingUpdateRateHz, out double renderingUpdateRate);
            SelectedWaveformRenderingUpdateRateHz = renderingUpdateRate;

            // renderingUpdateRate is reused for both scatterplot rates; each read replaces the
            // previous value before it is assigned.
            ConfigurationService.TryGetDoubleValue(PlatformResources.ConfigurationGeneral, PlatformResources.ConfigurationSubCategoryPerformance,
                PlatformResources.ConfigurationScatterplotDataRequestUpdateRateHz, out renderingUpdateRate);
            SelectedScatterplotDataRequestUpdateRateHz = renderingUpdateRate;

            ConfigurationService.TryGetDoubleValue(PlatformResources.ConfigurationGeneral, PlatformResources.ConfigurationSubCategoryPerformance,
                PlatformResources.ConfigurationScatterplotRenderingUpdateRateHz, out renderingUpdateRate);
            SelectedScatterplotRenderingUpdateRateHz = renderingUpdateRate;

            ConfigurationService.TryGetInt32Value(PlatformResources.ConfigurationGeneral, PlatformResources.ConfigurationSubCategoryPerformance,
                PlatformResources.ConfigurationRendererType, out int rendererType);
            // Same integer-to-text-to-enum round trip as the statistics level, mirroring the
            // integer cast used when the renderer type is written.
            SelectedRendererType = (RendererType) Enum.Parse(typeof(RendererType), rendererType.ToString());
        }

        /// <summary>
        /// Both overloads target the performance subcategory; the int overload also carries enum
        /// values cast to int.
        /// </summary>
        private void WriteValue(string settingName, int value)
        {
            ConfigurationService.WriteValue(PlatformResources.ConfigurationGeneral, PlatformResources.ConfigurationSubCategoryPerformance, settingName, value, true);
        }

        private void WriteValue(string settingName, double value)
        {
            ConfigurationService.WriteValue(PlatformResources.ConfigurationGeneral, PlatformResources.ConfigurationSubCategoryPerformance, settingName, value, true);
        }
    }
}
