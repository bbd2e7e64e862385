/*
 * Builds XAxisMappingAdapterViewModel instances, handing each one the single registrations object
 * injected here, so every view model resolves its plug-in registration from the same source.
 */
using System.Diagnostics.CodeAnalysis;

using RENVINIX.Atlas.Api.AxisMapping;
using RENVINIX.Atlas.Api.Presentation.AxisMapping;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.AxisMapping;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.AxisMapping
{
    [ExcludeFromCodeCoverage]
    internal sealed class XAxisMappingAdapterViewModelFactory : IXAxisMappingAdapterViewModelFactory
    {
        private readonly IXAxisMappingRegistrations xAxisMappingRegistrations;

        public XAxisMappingAdapterViewModelFactory(IXAxisMappingRegistrations xAxisMappingRegistrations)
        {
            this.xAxisMappingRegistrations = xAxisMappingRegistrations;
        }

        public IXAxisMappingAdapterViewModel Create(IXAxisMappingAdapter xAxisMappingAdapter)
        {
            // Each call builds a new view model, so two calls for one adapter give separate
            // instances.
            return new XAxisMappingAdapterViewModel(xAxisMappingRegistrations, xAxisMappingAdapter);
        }
    }
}
