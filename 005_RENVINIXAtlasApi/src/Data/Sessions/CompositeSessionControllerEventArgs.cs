using System;
using RENVINIX.Atlas.Api.Core.Sessions;

namespace RENVINIX.Atlas.Api.Data.Sessions
{
    /// <summary>
    /// Provides information about a <see cref="CompositeSessionAddedEvent" />.
    /// </summary>
    public sealed class CompositeSessionControllerEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes the event args.
        /// </summary>
        /// <param name="compositeSessionController">The composite session controller that triggered the event.</param>
        public CompositeSessionControllerEventArgs(ICompositeSessionController compositeSessionController,
                                                   ICompositeSessionContainerController compositeSessionContainerController)
        {
            // Both controllers are stored as given with no null check. The owning container is
            // passed alongside the session, so a handler gets both from one event.
            CompositeSessionController = compositeSessionController;
            // The container controller has no param doc, but it is required like the first
            // argument.
            CompositeSessionContainerController = compositeSessionContainerController;
        }

        /// <summary>
        /// The composite session container controller that the composite session that triggered the event belongs to.
        /// </summary>
        public ICompositeSessionContainerController CompositeSessionContainerController { get; private set; }

        /// <summary>
        /// The composite session controller that triggered the event.
        /// </summary>
        public ICompositeSessionController CompositeSessionController { get; private set; }
    }
}
