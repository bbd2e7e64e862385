using System;
using RENVINIX.Atlas.Api.Core.Sessions;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Api.Data.Sessions
{
    /// <summary>
    /// Provides information about the new data <see cref="CompositeSessionNewDataArrived" />.
    /// </summary>
    public sealed class CompositeSessionNewDataArrivedEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes the event args.
        /// </summary>
        /// <param name="compositeSessionContainer">The composite session container that the composite session that had new data arrive belongs to.</param>
        /// <param name="compositeSessionController">The composite session the has new data arire.</param>
        /// <param name="parameterIdentifier">The parameter that has new data arrived.</param>
        /// <param name="sessionKey">The session key of the session that the new data belongs to</param>
        public CompositeSessionNewDataArrivedEventArgs(ICompositeSessionContainerController compositeSessionContainer,
                                                       ICompositeSessionController compositeSessionController,
                                                       string parameterIdentifier,
                                                       SessionKey sessionKey)
        {
            // All four values are stored as given, with no null or empty check, and the private
            // setters keep them fixed once constructed.
            CompositeSessionContainer = compositeSessionContainer;
            CompositeSessionController = compositeSessionController;
            // The parameter is named by its string identifier, not by a controller.
            ParameterIdentifier = parameterIdentifier;
            // The session key says which of the composite session's sessions received the data.
            SessionKey = sessionKey;
        }

        /// <summary>
        /// The composite session container that the composite session that had new data arrive belongs to.
        /// </summary>
        public ICompositeSessionContainerController CompositeSessionContainer { get; private set; }

        /// <summary>
        /// The composite session the has new data arire.
        /// </summary>
        public ICompositeSessionController CompositeSessionController { get; private set; }

        /// <summary>
        /// The parameter that has new data arrived.
        /// </summary>
        public string ParameterIdentifier { get; private set; }

        /// <summary>
        /// The session key of the session that the new data belongs to
        /// </summary>
        public SessionKey SessionKey { get; private set; }
    }
}
