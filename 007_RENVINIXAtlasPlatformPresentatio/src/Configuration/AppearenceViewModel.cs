/*
 * Exposes two docking tab settings, the tab strip side and the tab overflow behaviour, and writes
 * every change straight through to the appearance configuration service. The constructor stores
 * the services and then calls the base class Initialise. The InitialiseDefaults and
 * LoadConfiguration overrides are the hooks this class gives the base class: one registers
 * appearance defaults, the other reads the stored settings back into the properties.
 */
using ActiproSoftware.Windows.Controls;
using ActiproSoftware.Windows.Controls.Docking;
using RENVINIX.Atlas.Api.Configuration;
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Presentation.ViewModels;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Configuration;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Configuration
{
    internal sealed class AppearenceViewModel
        : ConfigurationViewModelBase, IAppearenceViewModel
    {
        #region Fields

        private readonly IAppearenceConfigurationService appearenceConfigurationService;
        private readonly ISignalBus signalBus;

        private Side tabStripSide;
        private TabOverflowBehavior tabOverflowBehavior;

        #endregion Fields

        #region Constructors

        public AppearenceViewModel(
            IConfigurationService configurationService,
            IAppearenceConfigurationService appearenceConfigurationService,
            ISignalBus signalBus)
            : base(configurationService)
        {
            this.appearenceConfigurationService = appearenceConfigurationService;
            this.signalBus = signalBus;
            // Called last so that appearenceConfigurationService is already assigned if the base
            // class runs the overrides below during Initialise.
            Initialise();
        }

        #endregion

        #region Public Properties

        public Side TabStripSide
        {
            get => tabStripSide;
            set
            {
                // The setter has no equality check, so assigning the current value again still
                // writes it to the service and raises a notification.
                tabStripSide = value;
                appearenceConfigurationService.WriteTabStripSetting(value);
                NotifyPropertyChanged(nameof(TabStripSide));
            }
        }

        public TabOverflowBehavior TabOverflowBehavior
        {
            get => tabOverflowBehavior;
            set
            {
                tabOverflowBehavior = value;
                appearenceConfigurationService.WriteTabOverflowSetting(value);
                NotifyPropertyChanged(nameof(TabOverflowBehavior));
            }
        }

        #endregion

        #region ConfigurationViewModelBase

        protected override void InitialiseDefaults()
        {
            base.InitialiseDefaults();
            // Runs after the base defaults so that the service adds its appearance defaults to
            // them.
            appearenceConfigurationService.RegisterDefaults();
        }

        protected override void LoadConfiguration()
        {
            // Loading goes through the property setters, so each value read is also written back
            // to the service and announced to bindings.
            TabStripSide = appearenceConfigurationService.GetTabStripSideSetting();
            TabOverflowBehavior = appearenceConfigurationService.GetTabOverflowSetting();
        }

        #endregion
    }
}
