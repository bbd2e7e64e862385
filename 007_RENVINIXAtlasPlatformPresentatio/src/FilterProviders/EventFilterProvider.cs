using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Data.Events.Interfaces;
using RENVINIX.Atlas.Api.Presentation.FilterProviders;
using RENVINIX.Atlas.Api.Presentation.Workbooks;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.FilterProviders
{
    /// <summary>
    ///     Atlas event filter provider.
    /// </summary>
    internal class EventFilterProvider : FilterProvider, IEventFilterProvider
    {
        /// <summary>
        ///     Constructor.
        /// </summary>
        /// <param name="signalBus">Signal bus</param>
        /// <param name="workbookService">Workbook service</param>
        /// <param name="eventDefinitionProvider">Event definition provider</param>
        public EventFilterProvider(ISignalBus signalBus, IWorkbookService workbookService, IEventDefinitionProvider eventDefinitionProvider) : base(signalBus, workbookService, eventDefinitionProvider, "EventFilters")
        {
        }
    }
}
