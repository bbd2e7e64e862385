/*
 * Decides which composite session container a load request goes into. With the Specific load
 * strategy flag and an active container, it reuses that container. It does not reuse it when the
 * set number is locked (if UnloadExistingParent is also set) or in use (if it is not). In every
 * other case it adds a container from the request's model and marks the request as new.
 */
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Data.Workflows;
using System.Linq;

namespace RENVINIX.Atlas.Platform.Data.Sessions
{
    internal class SubstituteActiveContainerOnlyIfNotLockedByRecorderStrategy : ISessionLoadActionStrategy
    {
        private readonly ISessionService sessionService;
        private readonly ISetNumberProvider setNumberProvider;

        public SubstituteActiveContainerOnlyIfNotLockedByRecorderStrategy(ISessionService sessionService, ISetNumberProvider setNumberProvider)
        {
            this.sessionService = sessionService;
            this.setNumberProvider = setNumberProvider;
        }

        public void ProcessSessionLoadAction(ISessionLoadRequest sessionLoadRequest)
        {
            if (sessionLoadRequest.LoadStrategy.HasFlag(SessionLoadStrategy.Specific) && this.sessionService.CompositeSessionContainerControllers.Any())
            {
                // If several controllers are active, the first one wins.
                var controller = this.sessionService.CompositeSessionContainerControllers.FirstOrDefault(a => a.IsActive);
                if (controller != null)
                {
                    if (sessionLoadRequest.LoadStrategy.HasFlag(SessionLoadStrategy.UnloadExistingParent))
                    {
                        // Check if this set number is locked before trying to unload the containers.
                        // A container #2 can't be replaced by container #1 if #1 is still recording into this set.
                        if (!this.setNumberProvider.IsSetNumberLocked(controller.SetNumber))
                        {
                            // Reusing the container means the request points at the existing
                            // instance and is flagged as not new.
                            sessionLoadRequest.CompositeSessionContainerInstanceIdentifier = controller.InstanceIdentifier;
                            sessionLoadRequest.IsNewContainer = false;
                            return;
                        }
                    }
                    else
                    {
                        // Same as above but with the "In Use" flag instead.
                        if (!this.setNumberProvider.IsSetNumberInUse(controller.SetNumber))
                        {
                            sessionLoadRequest.CompositeSessionContainerInstanceIdentifier = controller.InstanceIdentifier;
                            sessionLoadRequest.IsNewContainer = false;
                            return;
                        }
                    }
                }
            }

            // Fallback for these cases: no Specific flag, no active container, or a locked or
            // in-use set number. The returned controller's instance identifier is used directly.
            var newController = this.sessionService.TryAddCompositeSessionContainer(sessionLoadRequest.CompositeSessionContainerModel);

            sessionLoadRequest.CompositeSessionContainerInstanceIdentifier = newController.InstanceIdentifier;
            sessionLoadRequest.IsNewContainer = true;
        }
    }
}
