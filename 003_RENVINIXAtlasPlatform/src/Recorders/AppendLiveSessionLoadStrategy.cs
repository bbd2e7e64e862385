/*
 * Builds a load request that appends a recorder's live session to the composite session named by
 * the mapping, then queues it on the session service. Its steps match the add strategy, except
 * that it targets the mapping's composite session id, uses Append as its base strategy and leaves
 * the colours of sessions already in the container alone.
 */
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Core;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Model;
using RENVINIX.Atlas.Api.Recorders;

namespace RENVINIX.Atlas.Platform.Recorders
{
    internal class AppendLiveSessionLoadStrategy : ILiveSessionLoadStrategy
    {
        private readonly ISessionLoadRequestFactory sessionLoadRequestFactory;
        private readonly ISessionService sessionService;

        public AppendLiveSessionLoadStrategy(ISessionLoadRequestFactory sessionLoadRequestFactory, ISessionService sessionService)
        {
            this.sessionLoadRequestFactory = sessionLoadRequestFactory;
            this.sessionService = sessionService;
        }

        public void LoadLiveSession(ISessionSummary sessionSummary, IRecorderMappingItem recorderMappingItem, ISessionLoadRequestContext context, bool isFirstInstanceOfRecorderMappingInSet)
        {
            var sessionLoadRequest = sessionLoadRequestFactory.Create(recorderMappingItem.CompositeSessionContainerId, recorderMappingItem.CompositeSessionId, sessionSummary, context, SessionLoadStrategy.Replace);
            // Append replaces the Replace value passed to the factory, and MarkAsPrimary may be
            // OR-ed on below, giving Append | MarkAsPrimary.
            sessionLoadRequest.LoadStrategy = SessionLoadStrategy.Append;
            sessionLoadRequest.RecorderMappingInfo = new RecorderMappingInfo(recorderMappingItem.Mode, recorderMappingItem.InstanceIdentifier, SessionLoadSource.Recorder, recorderMappingItem.RecorderColor);
            if (sessionLoadRequest.CompositeSessionModel == null)
            {
                sessionLoadRequest.CompositeSessionModel = new CompositeSessionModel();
            }

            if (isFirstInstanceOfRecorderMappingInSet && recorderMappingItem.PromoteToPrimary)
            {
                sessionLoadRequest.LoadStrategy |= SessionLoadStrategy.MarkAsPrimary;
            }

            sessionLoadRequest.CompositeSessionModel.Color = recorderMappingItem.RecorderColor.ToString();
            // True only when the recorder has a non-default colour, marking the model's colour as
            // the recorder's own.
            sessionLoadRequest.CompositeSessionModel.IsRecorderColorSet = recorderMappingItem.RecorderColor != AtlasColor.Default;

            sessionService.QueueSessionLoadRequest(sessionLoadRequest, null);
        }
    }
}
