/*
 * Carries the state of one session load through the loading steps. Its identity, its context and
 * an optional session summary are fixed at construction. Settable members are filled in along the
 * way, such as identifiers, models, the load strategy and the load state.
 */
using System;
using System.Collections.Generic;

using RENVINIX.Atlas.Api.Core.Sessions;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Data.Workflows;
using RENVINIX.Atlas.Api.Model;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Platform.Data.Workflows
{
    internal sealed class SessionLoadRequest : ISessionLoadRequest
    {
        /// <summary>
        /// Every constructor chains here, so each request gets a new random identifier and starts
        /// in SessionLoadState.None.
        /// </summary>
        private SessionLoadRequest()
        {
            InstanceIdentifier = Guid.NewGuid();
            SessionLoadState = SessionLoadState.None;
        }

        public SessionLoadRequest(ISessionLoadRequestContext context)
            : this()
        {
            Context = context;
        }

        public SessionLoadRequest(ISessionLoadRequestContext context, ISessionSummary sessionSummary)
            : this(context)
        {
            SessionSummary = sessionSummary;
            // SessionKey is copied from the summary once, and a null summary throws here. Setting
            // SessionKey later does not change SessionSummary.
            SessionKey = sessionSummary.Key;
        }

        public Guid AppendBatchIdentifier { get; set; }

        public bool ClearContainer { get; set; }

        public CompositeSessionContainerIdentifier CompositeSessionContainerInstanceIdentifier { get; set; }

        public CompositeSessionContainerModel CompositeSessionContainerModel { get; set; }

        public CompositeSessionIdentifier CompositeSessionInstanceIdentifier { get; set; }

        public CompositeSessionModel CompositeSessionModel { get; set; }

        /// <summary>
        /// Fixed at construction and shared by every step that handles this request.
        /// </summary>
        public ISessionLoadRequestContext Context { get; }

        public Guid InstanceIdentifier { get; }

        public bool IsNewContainer { get; set; }

        public SessionLoadStrategy LoadStrategy { get; set; }

        public IList<string> ParametersToLoad { get; set; }

        public IRecorderMappingInfo RecorderMappingInfo { get; set; }

        public SessionKey SessionKey { get; set; }

        public SessionLoadState SessionLoadState { get; set; }

        public SessionModel SessionModel { get; set; }

        public SessionReference SessionReference { get; set; }

        /// <summary>
        /// Null when the request is built with the context-only constructor.
        /// </summary>
        public ISessionSummary SessionSummary { get; }
    }
}
