/*
 * Declares a factory building a session controller from a session adapter plus its container and
 * composite session identifiers.
 */
using System.ComponentModel.Composition;
using RENVINIX.Atlas.Api.Core.Sessions;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Model;
using RENVINIX.Atlas.Platform.Interfaces.Data.Adapters;

namespace RENVINIX.Atlas.Platform.Interfaces.Data.Sessions
{
    internal interface ISessionControllerFactory
    {
        /// <summary>
        /// The model and summary are optional, defaulting to null; it returns the public interface.
        /// </summary>
        ISessionController Create(ISessionAdapter sessionAdapter, CompositeSessionContainerIdentifier compositeSessionContainerInstanceIdentifier, CompositeSessionIdentifier compositeSessionInstanceIdentifier, SessionModel sessionModel = null, ISessionSummary sessionSummary = null);
    }
}
