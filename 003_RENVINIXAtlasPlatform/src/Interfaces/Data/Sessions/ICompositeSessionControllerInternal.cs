/*
 * Extends the public composite session controller with disposal, composite data access adapter
 * provision, and calls that load, remove and synchronise member sessions and set primary status,
 * visibility and container display properties.
 */
using System;
using System.Collections.Generic;
using RENVINIX.Atlas.Api.Core;
using RENVINIX.Atlas.Api.Core.Sessions;
using RENVINIX.Atlas.Api.Data.ParameterDataAccess;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Data.Workflows;
using RENVINIX.Atlas.Api.Model;
using RENVINIX.Atlas.Platform.Interfaces.Data.Workflows;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Platform.Interfaces.Data.Sessions
{
    internal interface ICompositeSessionControllerInternal : ICompositeSessionController, IDisposable, IPdaAdapterProvider<ICompositePdaAdapter>
    {
        void LoadRemainingParameters(SessionKey sessionKey);
        /// <summary>
        /// Returns the internal load result; the model and summary are optional and default to
        /// null.
        /// </summary>
        ISessionLoadResultInternal LoadSession(SessionKey sessionKey, ISessionLoadRequestContext context, IList<String> parametersToLoad, SessionModel sessionModel = null, ISessionSummary sessionSummary = null);
        void NotifySessionAdded(ISessionController sessionController);
        void RemoveAllSessions();
        /// <summary>
        /// isNotifyRequired defaults to true.
        /// </summary>
        void RemoveSession(SessionIdentifier sessionInstanceIdentifier, bool isNotifyRequired = true);
        void SetPrimary(bool isPrimary);
        void SetVisible(bool isVisible);
        /// <summary>
        /// Takes color, number and alias together in one call.
        /// </summary>
        void UpdateContainerProperties(AtlasColor containerColor, int containerNumber, string containerAlias);
        void SyncData(ISessionController sessionController);
    }
}
