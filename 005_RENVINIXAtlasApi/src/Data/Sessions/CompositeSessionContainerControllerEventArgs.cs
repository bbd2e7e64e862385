using System;
using RENVINIX.Atlas.Api.Core.Sessions;

namespace RENVINIX.Atlas.Api.Data.Sessions
{
    /// <summary>
    /// Provides information about a <see cref="CompositeSessionContainerAdded" /> event.
    /// </summary>
    public sealed class CompositeSessionContainerControllerEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes the event args.
        /// </summary>
        /// <param name="compositeSessionContainer">The composite session container controller.</param>
        public CompositeSessionContainerControllerEventArgs(ICompositeSessionContainerController compositeSessionContainer)
        {
            // The property is get-only, so the container can be set only here; it is stored as
            // given with no null check.
            CompositeSessionContainer = compositeSessionContainer;
        }

        /// <summary>
        /// The composite session container that was added.
        /// </summary>
        public ICompositeSessionContainerController CompositeSessionContainer { get; }
    }
}
