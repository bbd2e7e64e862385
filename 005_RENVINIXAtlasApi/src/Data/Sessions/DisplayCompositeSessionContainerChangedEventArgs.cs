using System;
using RENVINIX.Atlas.Api.Core;
using RENVINIX.Atlas.Api.Core.Sessions;

namespace RENVINIX.Atlas.Api.Data.Sessions
{
    /// <summary>
    /// Provides information about a <see cref="DisplayCompositeSessionContainerChanged" /> event.
    /// </summary>
    public sealed class DisplayCompositeSessionContainerChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes the event args.
        /// </summary>
        /// <param name="oldContainerController">The old composite session container controller that had it's visibilty turned off.</param>
        /// <param name="newContainerController">The new composite session container controller that had it's visibilty turned on.</param>
        /// <param name="scopeIdentity">The scope that is changed</param>
        public DisplayCompositeSessionContainerChangedEventArgs(ICompositeSessionContainerController oldContainerController, ICompositeSessionContainerController newContainerController, IScopeIdentity scopeIdentity)
        {
            // The old controller lost visibility and the new one gained it within the given scope.
            // Both are stored as given, with no null check.
            OldContainerController = oldContainerController;
            NewContainerController = newContainerController;
            // The scope identity tells a handler which scope the switch applies to, so it can pass
            // over changes to other scopes.
            ScopeIdentity = scopeIdentity;
        }

        /// <summary>
        /// The new composite session container controller that had it's visibilty turned on.
        /// </summary>
        public ICompositeSessionContainerController NewContainerController { get; private set; }

        /// <summary>
        /// The old composite session container controller that had it's visibilty turned off.
        /// </summary>
        public ICompositeSessionContainerController OldContainerController { get; private set; }

        /// <summary>
        /// The scope that is changed
        /// </summary>
        public IScopeIdentity ScopeIdentity { get; private set; }
    }
}
