using System;
using System.Collections.Generic;

using Autofac;
using RENVINIX.Atlas.Platform.Diagnostics;

namespace RENVINIX.Atlas.Platform.Services
{
    /// <summary>
    /// Base class for layers that depend on Autofac. Create LifetimeScopes based upon a root
    /// lifetime scope.
    ///
    /// Architectural layers create new lifetime scopes for dependency injection. Those scopes
    /// create registrations of their types for injections then generate instances from those
    /// new container entries.
    /// </summary>
    public abstract class LifetimeScopeServiceBase
    {
        private readonly Lazy<ILifetimeScope> lifetimeScope;

        protected abstract IEnumerable<Type> GetRegisteredTypes();

        protected LifetimeScopeServiceBase(ILifetimeScope lifetimeScope)
        {
            // Deferred so the child scope, and the virtual GetRegisteredTypes call, happen on
            // first Create or ResolveAll, after the derived constructor has run.
            this.lifetimeScope = new Lazy<ILifetimeScope>(() => { return lifetimeScope.BeginLifetimeScope(RegisterTypes); });
        }

        protected object Create(Type type, params Autofac.Core.Parameter[] parameters)
        {
            return lifetimeScope.Value.Resolve(type, parameters);
        }

        protected T Create<T>(Type type, params Autofac.Core.Parameter[] parameters)
        where T : class
        {
            // Returns null, not an exception, when the resolved instance is not a T.
            return Create(type, parameters) as T;
        }

        protected IEnumerable<T> ResolveAll<T>()
        {
            // Yields an empty sequence when nothing implements T.
            return lifetimeScope.Value.Resolve<IEnumerable<T>>();
        }

        private void RegisterTypes(ContainerBuilder containerBuilder)
        {
            foreach (var type in this.GetRegisteredTypes())
            {
                // Registered as its own concrete type only, so callers resolve it by that type.
                containerBuilder.RegisterType(type);
            }

            // Register our NLog dependency injection
            containerBuilder.RegisterModule(new AutoFacNLogModule());
        }
    }
}
