/*
 * Feeds the plug-in selector dialog one registration view model per registered x-axis mapping. It
 * also holds the user's current choice and raises a change notification each time that choice is
 * set.
 */
using System.Collections.Generic;
using System.Linq;

using RENVINIX.Atlas.Api.AxisMapping;
using RENVINIX.Atlas.Api.Presentation.ViewModels;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.AxisMapping;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.AxisMapping
{
    internal class XAxisMappingPluginSelectorViewModel : ViewModelBase, IXAxisMappingPluginSelectorViewModel
    {
        private IXAxisMappingRegistrationViewModel selectedRegistration;

        public XAxisMappingPluginSelectorViewModel(IXAxisMappingRegistrations xAxisMappingRegistrations)
        {
            // Registrations is built once, in the order the dictionary yields its values. It is
            // not refreshed if the registrations change later.
            Registrations = xAxisMappingRegistrations.RegisteredXAxisMappings.Values
                .Select(registration => new XAxisMappingRegistrationViewModel(registration))
                .ToList();
        }

        public IReadOnlyList<IXAxisMappingRegistrationViewModel> Registrations { get; private set; }

        public IXAxisMappingRegistrationViewModel SelectedRegistration
        {
            get
            {
                return selectedRegistration;
            }
            set
            {
                // The notification is raised even when the same value is set again.
                selectedRegistration = value;
                NotifyPropertyChanged(nameof(SelectedRegistration));
            }
        }
    }
}
