// Stands in for the outside library Autofac.Extras.AggregateService (RegisterAggregateService):
// working replacement.
namespace Autofac.Extras.AggregateService
{
    using System;

    public static class ContainerBuilderExtensions
    {
        /// <summary>
        /// Registers an implementation of the interface <typeparamref name="TInterface"/> whose
        /// members are resolved from the container each time they are read.
        /// </summary>
        public static void RegisterAggregateService<TInterface>(this ContainerBuilder builder)
            where TInterface : class
        {
            if (builder == null)
            {
                throw new ArgumentNullException(nameof(builder));
            }

            if (!typeof(TInterface).IsInterface)
            {
                throw new ArgumentException($"{typeof(TInterface)} is not an interface.", nameof(TInterface));
            }

            builder.Register(c => AggregateServiceProxy.Create<TInterface>(c.Resolve<IComponentContext>()))
                   .As<TInterface>()
                   .InstancePerDependency();
        }
    }
}
