using System;
using RENVINIX.Atlas.Api.Data.Sessions;

namespace RENVINIX.Atlas.Api.Presentation.ParameterBrowser
{
    /// <summary>
    /// Raised when the parameter browser has refreshed, with the session set it now shows.
    /// </summary>
    public sealed class ParameterBrowserRefreshEventArgs : EventArgs
    {
        public ParameterBrowserRefreshEventArgs(ICompositeSessionContainerController compositeSessionContainerController)
        {
            CompositeSessionContainerController = compositeSessionContainerController;
        }

        public ICompositeSessionContainerController CompositeSessionContainerController { get; }
    }
}
