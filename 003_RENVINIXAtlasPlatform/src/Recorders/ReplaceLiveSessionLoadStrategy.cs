/*
 * Turns a live session from a recorder into a queued load request that replaces the composite
 * session the recorder is mapped to. Only for the first instance of a mapping in the set can the
 * request also promote the session to primary, either because the mapping asks for it or because
 * the composite session being replaced is primary already. The request also carries the mapping's
 * mode, instance id and colour, which are stamped on the composite session model.
 */
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Platform.Extensions;
using RENVINIX.Atlas.Platform.Interfaces.Data.Sessions;
using RENVINIX.Atlas.Api.Model;
using RENVINIX.Atlas.Api.Recorders;
using System.Linq;
using RENVINIX.Atlas.Api.Core;

namespace RENVINIX.Atlas.Platform.Recorders
{
    /// <summary>
    /// Queues a live session from a recorder to replace the mapped composite session, and optionally
    /// promotes it to primary.
    /// </summary>
    internal class ReplaceLiveSessionLoadStrategy : ILiveSessionLoadStrategy
    {
        private readonly ISessionLoadRequestFactory sessionLoadRequestFactory;
        private readonly ISessionUnloadRequestFactory sessionUnloadRequestFactory;
        private readonly ISessionManager sessionManager;
        private readonly ISessionService sessionService;

        public ReplaceLiveSessionLoadStrategy(
            ISessionLoadRequestFactory sessionLoadRequestFactory,
            ISessionUnloadRequestFactory sessionUnloadRequestFactory,
            ISessionManager sessionManager,
            ISessionService sessionService)
        {
            this.sessionLoadRequestFactory = sessionLoadRequestFactory;
            this.sessionUnloadRequestFactory = sessionUnloadRequestFactory;
            this.sessionManager = sessionManager;
            this.sessionService = sessionService;
        }

        public void LoadLiveSession(ISessionSummary sessionSummary, IRecorderMappingItem recorderMappingItem, ISessionLoadRequestContext context, bool isFirstInstanceOfRecorderMappingInSet)
        {
            var sessionLoadRequest = sessionLoadRequestFactory.Create(
               recorderMappingItem.CompositeSessionContainerId,
               recorderMappingItem.CompositeSessionId,
               sessionSummary,
               context);

            sessionLoadRequest.LoadStrategy = SessionLoadStrategy.ReplaceCompositeSession;

            if (isFirstInstanceOfRecorderMappingInSet)
            {
                // E.g. a mapping with PromoteToPrimary false whose target composite session is
                // currently primary still promotes; if no composite session has that id, the
                // null-conditional comparison yields false.
                var promoteToPrimary = recorderMappingItem.PromoteToPrimary || sessionManager.CompositeSessionContainerControllers.SelectMany(c => c.CompositeSessions).FirstOrDefault(c => c.InstanceIdentifier == recorderMappingItem.CompositeSessionId)?.IsPrimary == true;
                if (promoteToPrimary)
                {
                    // The flag is combined with ReplaceCompositeSession rather than replacing it.
                    sessionLoadRequest.LoadStrategy |= SessionLoadStrategy.PromoteToPrimary;
                }
            }

            sessionLoadRequest.RecorderMappingInfo = new RecorderMappingInfo(
                recorderMappingItem.Mode, recorderMappingItem.InstanceIdentifier,SessionLoadSource.Recorder, recorderMappingItem.RecorderColor);

            if (sessionLoadRequest.CompositeSessionModel == null)
            {
                // The factory may return a request without a model, so one is created before the
                // colour is set on it.
                sessionLoadRequest.CompositeSessionModel = new CompositeSessionModel();
            }
            sessionLoadRequest.CompositeSessionModel.Color = recorderMappingItem.RecorderColor.ToString();
            // IsRecorderColorSet is true only for a colour other than AtlasColor.Default.
            sessionLoadRequest.CompositeSessionModel.IsRecorderColorSet = recorderMappingItem.RecorderColor != AtlasColor.Default ? true : false;

            sessionService.QueueSessionLoadRequest(sessionLoadRequest, null);
        }
    }
}
