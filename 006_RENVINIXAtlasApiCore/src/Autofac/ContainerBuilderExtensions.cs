/*
 * Wraps Autofac registration chains in one-call extension methods. Each one calls RegisterType for
 * the concrete type and then sets how it is exposed and how long it lives.
 */
using Autofac;

namespace RENVINIX.Atlas.Api.Core.Autofac
{
    /// <summary>
    /// Convenience extensions
    /// </summary>
    public static class ContainerBuilderExtensions
    {
        /// <summary>
        /// Exposes TInstance only as TInterface and shares one instance per container, so resolving
        /// TInstance by its concrete type is not registered.
        /// </summary>
        public static void RegisterSingleInstance<TInstance, TInterface>(this ContainerBuilder containerBuilder)
            where TInstance : TInterface
        {
            containerBuilder.RegisterType<TInstance>()
                .As<TInterface>()
                .SingleInstance();
        }

        /// <summary>
        /// With no As call, Autofac exposes the type as itself, so the single shared TInstance is
        /// resolved by its own type.
        /// </summary>
        public static void RegisterSingleInstance<TInstance>(this ContainerBuilder containerBuilder)
        {
            containerBuilder.RegisterType<TInstance>()
                .SingleInstance();
        }

        /// <summary>
        /// Keeps Autofac's default lifetime, so each resolution gets a new instance.
        /// </summary>
        public static void RegisterType<TInstance, TInterface>(this ContainerBuilder containerBuilder)
            where TInstance : TInterface
        {
            containerBuilder.RegisterType<TInstance>()
                .As<TInterface>();
        }

        /// <summary>
        /// Exposes TInstance as TInterface and also as every interface it implements.
        /// </summary>
        public static void RegisterTypeAsImplementedInterfaces<TInstance, TInterface>(this ContainerBuilder containerBuilder)
            where TInstance : TInterface
        {
            containerBuilder.RegisterType<TInstance>()
                .As<TInterface>()
                .AsImplementedInterfaces();
        }
    }
}
