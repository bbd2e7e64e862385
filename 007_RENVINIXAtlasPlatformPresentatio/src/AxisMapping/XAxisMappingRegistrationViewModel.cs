/*
 * Exposes a plug-in registration's name, unique id and mapping type for the selector list. Each
 * value is read from the wrapped registration on every access.
 */
using System;

using RENVINIX.Atlas.Api.AxisMapping;
using RENVINIX.Atlas.Api.Presentation.ViewModels;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.AxisMapping;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.AxisMapping
{
    internal class XAxisMappingRegistrationViewModel : ViewModelBase, IXAxisMappingRegistrationViewModel
    {
        private readonly IXAxisMappingRegistration registration;

        public XAxisMappingRegistrationViewModel(IXAxisMappingRegistration registration)
        {
            this.registration = registration;
        }

        public string Name => registration.Name;

        public Guid UniqueId => registration.UniqueId;

        public Type XAxisMappingType => registration.XAxisMappingType;
    }
}
