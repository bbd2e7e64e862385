/*
 * Autofac module that adds the presentation layer's display plugin services to the container. The
 * plugin registration, plugin component context, display parameter service and session parameter
 * manager are registered against their interfaces. The letter display factory goes through
 * RegisterSingleInstance. The envelope view, its view-model and the envelope properties view are
 * registered as their own concrete types.
 */
using System.Diagnostics.CodeAnalysis;
using Autofac;
using RENVINIX.Atlas.Api.Core.Autofac;
using RENVINIX.Atlas.Client.Presentation.Displays;
using RENVINIX.Atlas.Client.Presentation.Displays.Properties;
using RENVINIX.Atlas.Client.Presentation.Factories;
using RENVINIX.Atlas.Client.Presentation.Plugins;
using RENVINIX.Atlas.Client.Platform.Plugins;
using RENVINIX.Atlas.Client.Presentation.Services;

namespace RENVINIX.Atlas.Client.Presentation
{
    [ExcludeFromCodeCoverage]
    public sealed class ClientPresentationModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<DisplayPluginRegistration, IPluginRegistration>();
            builder.RegisterType<DisplayPluginComponentContext, IDisplayPluginComponentContext>();
            builder.RegisterType<DisplayParameterService, IDisplayParameterService>();
            builder.RegisterType<SessionParameterManager, ISessionParameterManager>();
            // Both DisplayPluginRegistration and every DisplayEnvelopeView take this factory, so
            // the letter types it records at plugin start reach views built later.
            builder.RegisterSingleInstance<LetterDisplayFactory, ILetterDisplayFactory>();

            // These have no interface, so DisplayEnvelopeView is resolved as itself with its
            // ILetterDisplayFactory injected.
            builder.RegisterType<DisplayEnvelopeView>();
            builder.RegisterType<DisplayEnvelopeViewModel>();
            builder.RegisterType<EnvelopePropertiesView>();
        }
    }
}
