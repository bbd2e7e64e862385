/*
 * Keeps one automation service per type in a ConcurrentDictionary, so concurrent callers share one
 * map. Registering a type already present keeps the first service and returns false.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using RENVINIX.Atlas.Automation.Api;

namespace RENVINIX.Atlas.Platform.Services
{
    internal class AutomationServicesRegistry : IAutomationServicesRegistry
    {
        private readonly ConcurrentDictionary<Type, IAutomationServices> services;

        public AutomationServicesRegistry()
        {
            services = new ConcurrentDictionary<Type, IAutomationServices>();
        }

        public bool TryRegister(Type type, IAutomationServices service)
        {
            return services.TryAdd(type, service);
        }

        public bool TryGet(Type serviceType, out IAutomationServices automationService)
        {
            // For a type that was never registered, this returns false and sets the out value to
            // null.
            return services.TryGetValue(serviceType, out automationService);
        }
    }
}
