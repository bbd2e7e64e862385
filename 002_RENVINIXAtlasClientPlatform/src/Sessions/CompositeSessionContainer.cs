/*
 * Wraps a composite session container controller as the client ICompositeSessionContainer,
 * forwarding each property to the controller when it is read. Its composite sessions are looked up
 * in the shared session instance registry rather than created here, and the panner state is
 * translated to the client PanningState enum.
 */
using System.Collections.Generic;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Client.Platform.Data;
using RENVINIX.Atlas.Client.Platform.Factories;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Client.Platform.Sessions
{
    internal sealed class CompositeSessionContainer : ICompositeSessionContainer
    {
        public CompositeSessionContainer(ICompositeSessionContainerController compositeSessionContainerController, ISessionInstanceRegistry sessionInstanceRegistry)
        {
            this.compositeSessionContainerController = compositeSessionContainerController;
            this.sessionInstanceRegistry = sessionInstanceRegistry;
        }
        
        public IEnumerable<ICompositeSession> CompositeSessions => this.sessionInstanceRegistry.GetCompositeSessions(this.compositeSessionContainerController.CompositeSessions);

        public bool IsPrimaryCompositeSessionAvailable => this.compositeSessionContainerController.IsPrimaryCompositeSessionAvailable();

        public CompositeSessionContainerKey Key => this.compositeSessionContainerController.Key;

        public string Name => this.compositeSessionContainerController.DisplayName;

        /// <summary>
        /// The translation uses the explicit panning map, so a panner state with no client
        /// counterpart throws ArgumentException from this getter.
        /// </summary>
        public PanningState PanningState => this.compositeSessionContainerController.PannerState().ToClientApi();
        
        private readonly ICompositeSessionContainerController compositeSessionContainerController;
        private readonly ISessionInstanceRegistry sessionInstanceRegistry;
    }
}
