/*
 * Groups six read-only services: session color, recorder configuration, scheduling, session
 * export, session service and signal bus.
 */
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Data.Sessions;

namespace RENVINIX.Atlas.Api.Recorders
{
    public interface IRecorderBaseDependencies
    {
        ICompositeSessionColorProvider CompositeSessionColorProvider { get; }
        IRecorderConfigurationService RecorderConfigurationService { get; }
        ISchedulerProvider SchedulerProvider { get; }
        ISessionExportService SessionExportService { get; }
        ISessionService SessionService { get; }
        ISignalBus SignalBus { get; }
    }
}
