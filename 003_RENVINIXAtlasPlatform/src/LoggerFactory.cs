/*
 * A static entry point that creates named loggers through a component resolver, so Initialise must
 * run before any call to CreateLogger.
 */
using Autofac.Core;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Core.Diagnostics;

namespace RENVINIX.Atlas.Platform
{
    public static class LoggerFactory
    {
        private static IComponentResolver componentResolver;

        public static ILogger CreateLogger(string className)
        {
            if (componentResolver == null)
            {
                throw new System.InvalidOperationException("The LoggerFactory has not been initialised");
            }

            // The class name is passed to the resolver as a typed string parameter for the ILogger
            // being built.
            return componentResolver.Resolve<ILogger>(new Parameter<string>(className));
        }

        public static void Initialise(IComponentResolver resolver)
        {
            componentResolver = resolver;
        }
    }
}
