using System;
using RENVINIX.Atlas.Api.Core.Sessions;

namespace RENVINIX.Atlas.Api.Data.Sessions
{
    /// <summary>
    /// Provides information about a <see cref="CompositeSessionContainerRemoved" /> event.
    /// </summary>
    public sealed class CompositeSessionContainerControllerRemovedEventArgs : EventArgs
    {
        /// <summary>
        /// Carries only the identity, set number and alias of the removed container, with no
        /// controller reference.
        /// </summary>
        public CompositeSessionContainerControllerRemovedEventArgs(CompositeSessionContainerIdentifier instanceIdentifier,
                                                                   int setNumber,
                                                                   string alias)
        {
            InstanceIdentifier = instanceIdentifier;
            SetNumber = setNumber;
            Alias = alias;
        }

        /// <summary>
        /// Alias and SetNumber have public setters, so any handler can change them before later
        /// handlers see them; only InstanceIdentifier is fixed once constructed.
        /// </summary>
        public string Alias { get; set; }

        /// <summary>
        /// The instance identifier of the composite session container that was removed.
        /// </summary>
        public CompositeSessionContainerIdentifier InstanceIdentifier { get; private set; }

        /// <summary>
        /// The set number of the composite session container that was removed.
        /// </summary>
        public int SetNumber { get; set; }
    }
}
