/*
 * Carries a composite session together with its container for events. The internal constructor
 * means only this assembly can create it, and both values are fixed once set.
 */
using System;

namespace RENVINIX.Atlas.Client.Platform.Sessions
{
    public sealed class CompositeSessionEventArgs : EventArgs
    {
        public ICompositeSession CompositeSession { get; }

        public ICompositeSessionContainer CompositeSessionContainer { get; }

        internal CompositeSessionEventArgs(ICompositeSession compositeSession, ICompositeSessionContainer compositeSessionContainer)
        {
            this.CompositeSession = compositeSession;
            this.CompositeSessionContainer = compositeSessionContainer;
        }
    }
}
