/*
 * Extends the public container controller with disposal and with calls that load, remove, show or
 * hide a composite session and mark one as primary, each addressed by composite session
 * identifier.
 */
using System;
using System.Collections.Generic;
using RENVINIX.Atlas.Api.Core.Sessions;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Data.Workflows;
using RENVINIX.Atlas.Api.Model;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Platform.Interfaces.Data.Sessions
{
    internal interface ICompositeSessionContainerControllerInternal : ICompositeSessionContainerController, IDisposable
    {
        /// <summary>
        /// Every argument after parametersToLoad is optional; appendBatchIdentifier defaults to
        /// Guid.Empty and newSessionIndex to null.
        /// </summary>
        ISessionLoadResult LoadSession(CompositeSessionIdentifier compositeSessionInstanceIdentifier, SessionKey sessionKey, ISessionLoadRequestContext context, IList<String> parametersToLoad, CompositeSessionModel compositeSessionModel = null, SessionModel sessionModel = null, ISessionSummary sessionSummary = null, int? newSessionIndex = null, Guid appendBatchIdentifier = new Guid());
        /// <summary>
        /// refreshPrimary defaults to true when not given.
        /// </summary>
        void RemoveCompositeSession(CompositeSessionIdentifier compositeSessionInstanceIdentifier, bool refreshPrimary = true);
        void SetCompositeSessionVisibility(CompositeSessionIdentifier compositeSessionInstanceIdentifier, bool isVisible);
        void SetPrimaryCompositeSession(CompositeSessionIdentifier compositeSessionInstanceIdentifier);
    }
}
