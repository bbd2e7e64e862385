/*
 * Carries what a session load works with: the target container and composite session as
 * identifiers and models, the session as key, reference, model and summary, the strategy flags,
 * the parameter names to load, and the recorder mapping details. Most members are settable;
 * InstanceIdentifier, Context and SessionSummary are read-only.
 */
using System;
using System.Collections.Generic;
using RENVINIX.Atlas.Api.Core.Sessions;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Model;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Api.Data.Workflows
{
    public interface ISessionLoadRequest
    {
        Guid AppendBatchIdentifier { get; set; }

        bool ClearContainer { get; set; }

        CompositeSessionContainerIdentifier CompositeSessionContainerInstanceIdentifier { get; set; }
        CompositeSessionContainerModel CompositeSessionContainerModel { get; set; }
        CompositeSessionIdentifier CompositeSessionInstanceIdentifier { get; set; }

        CompositeSessionModel CompositeSessionModel { get; set; }

        ISessionLoadRequestContext Context { get; }
        Guid InstanceIdentifier { get; }

        bool IsNewContainer { get; set; }

        /// <summary>
        /// Takes SessionLoadStrategy flags, so several options can be combined in one value.
        /// </summary>
        SessionLoadStrategy LoadStrategy { get; set; }

        IList<string> ParametersToLoad { get; set; }

        IRecorderMappingInfo RecorderMappingInfo { get; set; }

        SessionKey SessionKey { get; set; }

        /// <summary>
        /// Holds SessionLoadState flags, whose zero value is InProgress.
        /// </summary>
        SessionLoadState SessionLoadState { get; set; }

        SessionModel SessionModel { get; set; }

        SessionReference SessionReference { get; set; }
        ISessionSummary SessionSummary { get; }
    }
}
