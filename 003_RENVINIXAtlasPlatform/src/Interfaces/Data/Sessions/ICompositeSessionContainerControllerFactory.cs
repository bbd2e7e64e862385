/*
 * Declares a factory that builds a container controller around a container adapter; the model
 * argument is optional and defaults to null.
 */
using System.ComponentModel.Composition;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Model;
using RENVINIX.Atlas.Platform.Interfaces.Data.Adapters;

namespace RENVINIX.Atlas.Platform.Interfaces.Data.Sessions
{
    internal interface ICompositeSessionContainerControllerFactory
    {
        ICompositeSessionContainerController Create(ICompositeSessionContainerAdapter compositeSessionContainerAdapter, CompositeSessionContainerModel compositeSessionContainerModel = null);
    }
}
