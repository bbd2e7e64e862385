using System;
using RENVINIX.Atlas.Api.Presentation.ViewModels;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.AxisMapping
{
    /// <summary>
    /// One x-axis mapping plugin offered for selection.
    /// </summary>
    public interface IXAxisMappingRegistrationViewModel : IViewModel
    {
        string Name { get; }
        Guid UniqueId { get; }
        Type XAxisMappingType { get; }
    }
}
