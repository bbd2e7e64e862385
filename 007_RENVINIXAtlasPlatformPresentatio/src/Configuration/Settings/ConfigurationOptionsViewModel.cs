/*
 * Base for options view models whose bound properties persist themselves. Each real change made
 * through SetProperty writes every setting back through the configuration service. The subclass
 * builds the setting list lazily on first use, and the constructor loads it once with saving
 * suspended. Load and save failures are logged, not thrown.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using RENVINIX.Atlas.Api.Configuration;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Core.Presentation;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Configuration.Settings
{
    public abstract class ConfigurationOptionsViewModel : BindableBase
    {
        private readonly IConfigurationService configurationService;
        private readonly ILogger logger;
        private IEnumerable<ConfigurationSetting> configurationSettings;
        private bool suspendSaving;

        protected ConfigurationOptionsViewModel(IConfigurationService configurationService, ILogger logger)
        {
            this.configurationService = configurationService;
            this.logger = logger;
            // This runs inside the base constructor, so the subclass's CreateConfigurationSetting
            // is called before the subclass constructor body, and it must not rely on fields set
            // there.
            LoadSelectedOptions();
        }

        protected abstract string ConfigurationName { get; }

        /// <summary>
        /// Created once and cached, so later reads return the same setting objects and their loaded
        /// values.
        /// </summary>
        private IEnumerable<ConfigurationSetting> ConfigurationSettings => configurationSettings ??
                                                                           (configurationSettings = CreateConfigurationSetting());

        protected abstract IEnumerable<ConfigurationSetting> CreateConfigurationSetting();

        protected void SaveSelectedOptions()
        {
            // True only while LoadSelectedOptions runs, so changes made during loading are not
            // written back.
            if (suspendSaving)
            {
                return;
            }

            try
            {
                foreach (var configSetting in ConfigurationSettings)
                {
                    configSetting.SaveValue(configurationService);
                }
            }
            catch (Exception exp)
            {
                logger.Error($"Unable to save selected {ConfigurationName} options", exp);
            }
        }

        protected override bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            // An unchanged value returns false from the base and causes no save. Each real change
            // saves all settings, not just the one that changed.
            if (base.SetProperty(ref storage, value, propertyName))
            {
                SaveSelectedOptions();
                return true;
            }

            return false;
        }

        private void LoadSelectedOptions()
        {
            try
            {
                suspendSaving = true;

                foreach (var configSetting in ConfigurationSettings)
                {
                    configSetting.LoadValue(configurationService);
                }
            }
            catch (Exception exp)
            {
                logger.Error($"Failed to load saved {ConfigurationName} options", exp);
            }
            finally
            {
                suspendSaving = false;
            }
        }
    }
}
