/*
 * Looks up and registers automation service sets, each keyed by a type.
 */
using System;

namespace RENVINIX.Atlas.Automation.Api
{
    public interface IAutomationServicesRegistry
    {
        bool TryGet(Type serviceType, out IAutomationServices automationService);

        bool TryRegister(Type type, IAutomationServices service);
    }
}
