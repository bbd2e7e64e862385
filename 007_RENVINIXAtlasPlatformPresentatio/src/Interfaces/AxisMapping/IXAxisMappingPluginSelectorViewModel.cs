/*
 * Read-only list of x-axis mapping registration view models, plus the one currently selected, also
 * read-only.
 */
using System.Collections.Generic;
using RENVINIX.Atlas.Api.AxisMapping;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.AxisMapping
{
    internal interface IXAxisMappingPluginSelectorViewModel
    {
        IReadOnlyList<IXAxisMappingRegistrationViewModel> Registrations { get; }
        IXAxisMappingRegistrationViewModel SelectedRegistration { get; }
    }
}
