/*
 * Autofac module that attaches a handler to component preparation.
 */
using System.Diagnostics.CodeAnalysis;
using Autofac;
using Autofac.Core;
using RENVINIX.Atlas.Api.Core.Diagnostics;

namespace RENVINIX.Atlas.Platform.Diagnostics
{
    [ExcludeFromCodeCoverage]
    internal partial class AutoFacNLogModule : Autofac.Module
    {
        protected override void
            AttachToComponentRegistration(IComponentRegistry componentRegistry, IComponentRegistration registration)
        {
            // Autofac calls this for each registration the module is attached to, so
            // OnComponentPreparing runs before every activation of those components.
            registration.Preparing += OnComponentPreparing;
        }
    }
}
