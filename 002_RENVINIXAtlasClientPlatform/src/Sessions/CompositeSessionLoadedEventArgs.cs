using System;

namespace RENVINIX.Atlas.Client.Platform.Sessions
{
    /// <summary>
    /// The args supplied when the composite session loaded event is fired.
    /// </summary>
    public sealed class CompositeSessionLoadedEventArgs : EventArgs
    {
        /// <summary>
        /// Create a new instance of the <see cref="CompositeSessionLoadedEventArgs"/> class.
        /// </summary>
        /// <param name="compositeSession">The <see cref="ICompositeSession"/> that just loaded.</param>
        /// <param name="compositeSessionContainer">The <see cref="ICompositeSessionContainer"/> associated with the newly loaded <see cref="ICompositeSession"/>.</param>
        public CompositeSessionLoadedEventArgs(ICompositeSession compositeSession,ICompositeSessionContainer compositeSessionContainer)
        {
            // Both arguments are stored exactly as passed, with no null check, so handlers should
            // not assume either property is set. The args are sealed and read-only, so every
            // handler of one event sees the same pair.
            this.CompositeSession = compositeSession;
            // The container is kept beside the session so handlers can reach it without looking it
            // up.
            this.CompositeSessionContainer = compositeSessionContainer;
        }

        /// <summary>
        /// The composite session that just loaded.
        /// </summary>
        public ICompositeSession CompositeSession { get; }

        /// <summary>
        /// The <see cref="ICompositeSessionContainer"/> associated with the newly loaded <see cref="ICompositeSession"/>.
        /// </summary>
        public ICompositeSessionContainer CompositeSessionContainer { get; }
    }
}
