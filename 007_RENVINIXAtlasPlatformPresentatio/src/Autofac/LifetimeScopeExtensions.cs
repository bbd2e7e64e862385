using Autofac;

namespace Autofac
{
    static class LifetimeScopeExtensions
    {
        internal static T ResolveType<T>(this ILifetimeScope lifetimeScope)
        {
            // The child scope registers T so it resolves even when T isn't in the parent
            // container; disposing the scope also disposes T if it is IDisposable.
            using (ILifetimeScope childScope = lifetimeScope.BeginLifetimeScope(b => b.RegisterType<T>()))
            {
                return childScope.Resolve<T>();
            }
        }
    }
}
