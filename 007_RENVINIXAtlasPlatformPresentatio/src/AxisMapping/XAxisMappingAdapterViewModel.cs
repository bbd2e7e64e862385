/*
 * Wraps one x-axis mapping adapter for binding. Instance data (name, removability, configuration
 * view and instance id) is read live from the adapter. Plug-in data (registered name, type name
 * and unique id) comes from a registration that the constructor resolves once from the adapter's
 * registration id.
 */
using System;

using RENVINIX.Atlas.Api.AxisMapping;
using RENVINIX.Atlas.Api.Presentation.AxisMapping;
using RENVINIX.Atlas.Api.Presentation.ViewModels;
using RENVINIX.Atlas.Platform.AxisMapping;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.AxisMapping
{
    internal sealed class XAxisMappingAdapterViewModel : ViewModelBase, IXAxisMappingAdapterViewModel
    {
        private readonly IXAxisMappingAdapter xAxisMappingAdapter;
        private readonly IXAxisMappingRegistration xAxisMappingRegistration;

        public XAxisMappingAdapterViewModel(IXAxisMappingRegistrations xAxisMappingRegistrations, IXAxisMappingAdapter xAxisMappingAdapter)
        {
            this.xAxisMappingAdapter = xAxisMappingAdapter;

            Guid xAxisRegistrationId = this.xAxisMappingAdapter.RegistrationUniqueId;
            // The time-mode mapping is taken from its own property when the adapter's id equals
            // TimeModeMappingConstants.UniqueId. Every other id is used as a key into
            // RegisteredXAxisMappings, so it must be registered there.
            xAxisMappingRegistration = xAxisRegistrationId == TimeModeMappingConstants.UniqueId
                ? xAxisMappingRegistrations.TimeModeMappingRegistration
                : xAxisMappingRegistrations.RegisteredXAxisMappings[xAxisRegistrationId];
        }

        public bool CanBeRemoved => xAxisMappingAdapter.CanBeRemoved;

        public IXAxisMappingConfigurationView ConfigurationView => xAxisMappingAdapter.ConfigurationView;

        public Guid InstanceIdentifier => xAxisMappingAdapter.InstanceIdentifier;

        public string Name
        {
            get { return xAxisMappingAdapter.Name; }
            set
            {
                // An unchanged value returns early, so the adapter is not written and no change
                // notification is raised.
                if (xAxisMappingAdapter.Name == value)
                {
                    return;
                }

                xAxisMappingAdapter.Name = value;
                NotifyPropertyChanged(nameof(Name));
            }
        }

        public string PluginAssemblyQualifiedName => xAxisMappingRegistration.XAxisMappingType.AssemblyQualifiedName;

        public string PluginRegisteredName => xAxisMappingRegistration.Name;

        public Guid UniqueId => xAxisMappingRegistration.UniqueId;

        public void UpdateConfigurationViewSelectionState(bool isSelected)
        {
            // ConfigurationView may be null, in which case the selection change is dropped.
            ConfigurationView?.ChangeSelectionState(isSelected);
        }
    }
}
