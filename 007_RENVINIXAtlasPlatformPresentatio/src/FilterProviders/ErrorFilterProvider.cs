using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Data.Errors.Interfaces;
using RENVINIX.Atlas.Api.Presentation.FilterProviders;
using RENVINIX.Atlas.Api.Presentation.Workbooks;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.FilterProviders
{
    /// <summary>
    ///     Atlas error filter provider.
    /// </summary>
    internal class ErrorFilterProvider : FilterProvider, IErrorFilterProvider
    {
        /// <summary>
        ///     Constructor.
        /// </summary>
        /// <param name="signalBus">Signal bus</param>
        /// <param name="workbookService">Workbook service</param>
        /// <param name="definitionProvider">Error definition provider</param>
        public ErrorFilterProvider(ISignalBus signalBus, IWorkbookService workbookService, IErrorDefinitionProvider definitionProvider) : base(signalBus, workbookService, definitionProvider, "ErrorFilters")
        {
        }
    }
}
