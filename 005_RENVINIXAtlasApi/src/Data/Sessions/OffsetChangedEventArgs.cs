using System;
using RENVINIX.Atlas.Api.Core.Sessions;

namespace RENVINIX.Atlas.Api.Data.Sessions
{
    /// <summary>
    /// Provides information about an <see cref="ICompositeSessionController.OffsetValueChanged"/>.
    /// </summary>
    public sealed class OffsetChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Intitalizes the event args.
        /// </summary>
        /// <param name="compositeSessionController">The composite session controller</param>
        public OffsetChangedEventArgs(ICompositeSessionController compositeSessionController)
        {
            // Only the controller is carried; neither the old nor the new offset value is part of
            // these args.
            CompositeSessionController = compositeSessionController;
        }

        /// <summary>
        /// The composite session that had it's offset changed.
        /// </summary>
        public ICompositeSessionController CompositeSessionController { get; private set; }
    }
}
