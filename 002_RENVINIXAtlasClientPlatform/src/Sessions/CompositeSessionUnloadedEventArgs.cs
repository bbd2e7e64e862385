/*
 * Describes an unloaded composite session by its container identifier, session identifier and key
 * only, without references to the session or container objects. The constructor is internal, so
 * only this assembly creates these arguments, and all three values are fixed once set.
 */
using System;
using RENVINIX.Atlas.Api.Core.Sessions;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Client.Platform.Sessions
{
    public sealed class CompositeSessionUnloadedEventArgs : EventArgs
    {
        public CompositeSessionContainerIdentifier CompositeSessionContainerInstanceIdentifier { get; }

        public CompositeSessionIdentifier CompositeSessionInstanceIdentifier { get; }

        public CompositeSessionKey CompositeSessionKey { get; }

        internal CompositeSessionUnloadedEventArgs(CompositeSessionContainerIdentifier compositeSessionContainerInstanceIdentifier, CompositeSessionIdentifier compositeSessionInstanceIdentifier, CompositeSessionKey compositeSessionKey)
        {
            this.CompositeSessionContainerInstanceIdentifier = compositeSessionContainerInstanceIdentifier;
            this.CompositeSessionInstanceIdentifier = compositeSessionInstanceIdentifier;
            this.CompositeSessionKey = compositeSessionKey;
        }
    }
}
