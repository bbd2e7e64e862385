/*
 * Declares a factory that builds the internal composite session controller from an adapter, its
 * container identifier and a color provider.
 */
using System.ComponentModel.Composition;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Core.Sessions;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Model;
using RENVINIX.Atlas.Platform.Interfaces.Data.Adapters;

namespace RENVINIX.Atlas.Platform.Interfaces.Data.Sessions
{
    internal interface ICompositeSessionControllerFactory
    {
        /// <summary>
        /// The model and session summary are optional and default to null; the result is the
        /// internal interface, not the public one.
        /// </summary>
        ICompositeSessionControllerInternal Create(ICompositeSessionAdapter compositeSessionAdapter, CompositeSessionContainerIdentifier compositeSessionContainerInstanceIdentifier, ICompositeSessionColorProvider compositeSessionColorProvider, CompositeSessionModel compositeSessionModel = null, ISessionSummary sessionSummary = null);
    }
}
