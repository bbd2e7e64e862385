/*
 * Static access point that resolves services from an Autofac component context.
 * SetComponentContext must be called before either Resolve overload.
 */
using Autofac;
using Autofac.Core;

namespace RENVINIX.Atlas.Api.Presentation
{
    public static class ServiceLocator
    {
        private static IComponentContext componentContext;
        
        public static T Resolve<T>()
        {
            return componentContext.Resolve<T>();
        }

        public static T Resolve<T>(params Parameter[] parameters)
        {
            return componentContext.Resolve<T>(parameters);
        }

        internal static void SetComponentContext(IComponentContext context)
        {
            componentContext = context;
        }
    }
}
