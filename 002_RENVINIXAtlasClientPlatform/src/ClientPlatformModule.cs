/*
 * Registers the client platform's implementations with an Autofac container builder, each bound to
 * the interface it is resolved by. The session and parameter factories use RegisterType. The
 * signal factory, the two instance registries, the data factory and the three session services use
 * RegisterSingleInstance, so that helper decides how widely those instances are shared.
 */
using System.Diagnostics.CodeAnalysis;
using Autofac;
using RENVINIX.Atlas.Api.Core.Autofac;

namespace RENVINIX.Atlas.Client.Platform
{
    [ExcludeFromCodeCoverage]
    public sealed class ClientPlatformModule: Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<RENVINIX.Atlas.Client.Platform.Factories.ClientSessionFactory, RENVINIX.Atlas.Client.Platform.Factories.IClientSessionFactory>();
            builder.RegisterType<RENVINIX.Atlas.Client.Platform.Factories.ClientParameterFactory, RENVINIX.Atlas.Client.Platform.Factories.IClientParameterFactory>();
            builder.RegisterSingleInstance<RENVINIX.Atlas.Client.Platform.Data.DataRequestSignalFactory, RENVINIX.Atlas.Client.Platform.Data.IDataRequestSignalFactory>();
            builder.RegisterSingleInstance<RENVINIX.Atlas.Client.Platform.Factories.SessionInstanceRegistry, RENVINIX.Atlas.Client.Platform.Factories.ISessionInstanceRegistry>();
            builder.RegisterSingleInstance<RENVINIX.Atlas.Client.Platform.Factories.ClientDataFactory, RENVINIX.Atlas.Client.Platform.Factories.IClientDataFactory>();
            builder.RegisterSingleInstance<RENVINIX.Atlas.Client.Platform.Factories.ParameterInstanceRegistry, RENVINIX.Atlas.Client.Platform.Factories.IParameterInstanceRegistry>();
            builder.RegisterSingleInstance<RENVINIX.Atlas.Client.Platform.Sessions.SessionService, RENVINIX.Atlas.Client.Platform.Sessions.ISessionService>();
            builder.RegisterSingleInstance<RENVINIX.Atlas.Client.Platform.Sessions.SessionCursorService, RENVINIX.Atlas.Client.Platform.Sessions.ISessionCursorService>();
            builder.RegisterSingleInstance<RENVINIX.Atlas.Client.Platform.Sessions.SessionSummaryService, RENVINIX.Atlas.Client.Platform.Sessions.ISessionSummaryService>();
            // SignalRequestsManager is exposed only as Autofac's IStartable, so other components
            // cannot resolve it by its own type. Autofac creates its single instance and calls
            // Start on it when the container is built.
            builder.RegisterType<RENVINIX.Atlas.Client.Platform.Data.SignalRequestsManager>().As<IStartable>().SingleInstance();
        }
    }
}
