using Autofac;

namespace Autofac
{
    static class LifetimeScopeExtensions
    {
        internal static T ResolveType<T>(this ILifetimeScope lifetimeScope)
        {
            // The child scope registers T so it resolves even when T isn't in the parent
            // container; T is externally owned, so disposing the scope leaves it to the caller.
            using (ILifetimeScope childScope = lifetimeScope.BeginLifetimeScope(b => b.RegisterType<T>().ExternallyOwned()))
            {
                return childScope.Resolve<T>();
            }
        }
    }
}
