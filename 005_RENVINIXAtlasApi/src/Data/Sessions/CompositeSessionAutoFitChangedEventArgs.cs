using System;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Api.Data.Sessions
{
    /// <summary>
    /// Provides information about a <see cref="CompositeSessionAutoFitChanged" /> event.
    /// </summary>
    public sealed class CompositeSessionAutoFitChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes the event args.
        /// </summary>
        /// <param name="compositeSessionKey">The key of composite session that has a changed auto fit mode.</param>
        public CompositeSessionAutoFitChangedEventArgs(CompositeSessionKey compositeSessionKey)
        {
            // Only the key is carried; the new auto fit mode is not part of these args, and the
            // key is fixed once constructed.
            CompositeSessionKey = compositeSessionKey;
        }

        /// <summary>
        /// The key of composite session that has a changed auto fit mode.
        /// </summary>
        public CompositeSessionKey CompositeSessionKey { get; private set; }
    }
}
