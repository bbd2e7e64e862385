using System;
using Autofac;
using Autofac.Core;
using RENVINIX.Atlas.Api;

namespace RENVINIX.Atlas.Platform
{
    /// <summary>
    /// Resolves components from the container that built it, for classes that create their
    /// collaborators on demand (views, view models, x-axis mappings, loggers).
    /// </summary>
    internal sealed class ComponentResolver : IComponentResolver
    {
        private readonly ILifetimeScope lifetimeScope;

        public ComponentResolver(ILifetimeScope lifetimeScope)
        {
            this.lifetimeScope = lifetimeScope;
        }

        public object Resolve(Type type)
        {
            return lifetimeScope.Resolve(type);
        }

        public object Resolve(Type type, params Parameter[] parameters)
        {
            return lifetimeScope.Resolve(type, parameters);
        }

        public T Resolve<T>()
        {
            return lifetimeScope.Resolve<T>();
        }

        public T Resolve<T>(params Parameter[] parameters)
        {
            return lifetimeScope.Resolve<T>(parameters);
        }
    }
}
