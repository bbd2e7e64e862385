/*
 * Base view model that loads its state from a configuration service and reloads it each time the
 * service raises ConfigurationRefreshed. The constructor only stores the service, so a subclass
 * must call Initialise to get its first load and the subscription. Disposal removes the handler
 * again.
 */
namespace RENVINIX.Atlas.Api.Presentation.ViewModels
{
    using System;

    using RENVINIX.Atlas.Api.Configuration;

    public abstract class ConfigurationViewModelBase : ViewModelBase
    {
        protected abstract void LoadConfiguration();

        protected ConfigurationViewModelBase(IConfigurationService configurationService)
        {
            this.ConfigurationService = configurationService;
        }

        protected IConfigurationService ConfigurationService { get; }

        /// <summary>
        /// Defaults come first so LoadConfiguration can overwrite them, and subscribing comes last
        /// so that a refresh cannot trigger a load before the first one.
        /// </summary>
        protected virtual void Initialise()
        {
            this.InitialiseDefaults();
            this.LoadConfiguration();
            this.SubscribeToEvents();
        }

        protected virtual void InitialiseDefaults()
        {
        }

        protected override void OnDisposeManagedResources()
        {
            this.UnsubscribeFromEvents();

            base.OnDisposeManagedResources();
        }

        private void OnConfigurationRefreshed(object sender, EventArgs e)
        {
            this.LoadConfiguration();
        }

        private void SubscribeToEvents()
        {
            this.ConfigurationService.ConfigurationRefreshed += this.OnConfigurationRefreshed;
        }

        private void UnsubscribeFromEvents()
        {
            this.ConfigurationService.ConfigurationRefreshed -= this.OnConfigurationRefreshed;
        }
    }
}
