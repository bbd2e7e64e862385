using Autofac;
using RENVINIX.Atlas.Api.Core.Autofac;
using RENVINIX.Atlas.Api.Initialisation;

namespace RENVINIX.Atlas.Api.Extensions;

public static class ContainerBuilderExtensions
{
    /// <summary>
    /// Registers an object instance in the container as a singleton, as per
    /// RegisterSingleInstance, and also registers a monitor instance registration
    /// for the interface type.
    /// </summary>
    public static void RegisterMonitorInstance<TInstance, TInterface>(this ContainerBuilder containerBuilder)
        where TInstance : TInterface
    {
        containerBuilder.RegisterSingleInstance<TInstance, TInterface>();
        // Besides the singleton, a separate instance carrying only the interface type is
        // registered, one per call.
        containerBuilder.RegisterInstance(new MonitorInstanceRegistration(typeof(TInterface)));
    }
}
