/*
 * Builds a load request that adds a recorder's live session to the mapping's composite session
 * container, then queues it on the session service. The request points at the container and uses
 * an empty composite session identifier. It carries the recorder's mode, instance and colour, and
 * it is flagged primary only for the first mapping of a container set that asks for promotion.
 * When the recorder has a non-default colour, sessions already in that container that hold a
 * recorder colour get new colours first, so the recorder colour stays only on the requested
 * session.
 */
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Core;
using RENVINIX.Atlas.Api.Core.Sessions;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Model;
using RENVINIX.Atlas.Api.Recorders;
using System.Linq;

namespace RENVINIX.Atlas.Platform.Recorders
{
    internal class AddLiveSessionLoadStrategy : ILiveSessionLoadStrategy
    {
        private readonly ISessionLoadRequestFactory sessionLoadRequestFactory;
        private readonly ISessionService sessionService;
        private readonly ICompositeSessionColorProvider compositeSessionColorProvider;

        public AddLiveSessionLoadStrategy(ISessionLoadRequestFactory sessionLoadRequestFactory,
                                          ISessionService sessionService,
                                          ICompositeSessionColorProvider compositeSessionColorProvider)
        {
            this.sessionLoadRequestFactory = sessionLoadRequestFactory;
            this.sessionService = sessionService;
            this.compositeSessionColorProvider = compositeSessionColorProvider;
        }

        public void LoadLiveSession(ISessionSummary sessionSummary, IRecorderMappingItem recorderMappingItem, ISessionLoadRequestContext context, bool isFirstInstanceOfRecorderMappingInSet)
        {
            var sessionLoadRequest = sessionLoadRequestFactory.Create(recorderMappingItem.CompositeSessionContainerId, CompositeSessionIdentifier.Empty, sessionSummary, context, SessionLoadStrategy.Replace);
            // The factory is given Replace, but the strategy is overwritten to None here, so
            // MarkAsPrimary below is the only flag the request can end up with.
            sessionLoadRequest.LoadStrategy = SessionLoadStrategy.None;
            sessionLoadRequest.RecorderMappingInfo = new RecorderMappingInfo(recorderMappingItem.Mode, recorderMappingItem.InstanceIdentifier, SessionLoadSource.Recorder, recorderMappingItem.RecorderColor);
            // The factory may return a request without a model, and one is created so the colour
            // fields below can be written.
            if (sessionLoadRequest.CompositeSessionModel == null)
            {
                sessionLoadRequest.CompositeSessionModel = new CompositeSessionModel();
            }

            if (isFirstInstanceOfRecorderMappingInSet && recorderMappingItem.PromoteToPrimary)
            {
                sessionLoadRequest.LoadStrategy |= SessionLoadStrategy.MarkAsPrimary;
            }

            sessionLoadRequest.CompositeSessionModel.Color = recorderMappingItem.RecorderColor.ToString();
            // A Default recorder colour gives false here, and the recolour pass below is skipped.
            sessionLoadRequest.CompositeSessionModel.IsRecorderColorSet = recorderMappingItem.RecorderColor != AtlasColor.Default;
            if (recorderMappingItem.RecorderColor != AtlasColor.Default)
            {
                UpdateExistingRecordedSessionColors(recorderMappingItem.CompositeSessionContainerId);                
            }
            sessionService.QueueSessionLoadRequest(sessionLoadRequest, null);
        }

        /// <summary>
        /// In the matching container, each session still flagged as having a recorder colour takes
        /// the provider's next colour and has the flag cleared, so it is recoloured only once. A
        /// container id with no controller changes nothing.
        /// </summary>
        private void UpdateExistingRecordedSessionColors(CompositeSessionContainerIdentifier compositeSessionContainerId)
        {
            var compositeSessionContainerController = sessionService.CompositeSessionContainerControllers
                .FirstOrDefault(c => c.InstanceIdentifier == compositeSessionContainerId);
            if (compositeSessionContainerController != null)
            {
                foreach (var compositeSessionController in compositeSessionContainerController.CompositeSessions
                    .Where(c => c.CompositeSessionModel.IsRecorderColorSet ))
                {
                    compositeSessionController.Color = compositeSessionColorProvider.TakeNextColor();
                    compositeSessionController.CompositeSessionModel.IsRecorderColorSet = false;
                }
            }
        }
    }
}
