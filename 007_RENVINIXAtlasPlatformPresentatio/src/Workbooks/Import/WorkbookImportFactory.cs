/*
 * Creates a new WorkbookImport on each call, passing the logger and signal bus it was built with,
 * so every import has its own instance but shares those services.
 */
using System.Diagnostics.CodeAnalysis;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Platform.Interfaces.Import;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Workbooks.Import;

[ExcludeFromCodeCoverage]
internal sealed class WorkbookImportFactory : IWorkbookImportFactory
{
    private readonly ILogger logger;

    private readonly ISignalBus signalBus;

    public WorkbookImportFactory(ILogger logger, ISignalBus signalBus)
    {
        this.logger = logger;
        this.signalBus = signalBus;
    }

    public IWorkbookImport Create()
    {
        return new WorkbookImport(logger, signalBus);
    }
}
