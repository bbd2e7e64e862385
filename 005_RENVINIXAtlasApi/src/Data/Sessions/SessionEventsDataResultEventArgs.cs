using System;
using RENVINIX.Atlas.Api.Data.Events;

namespace RENVINIX.Atlas.Api.Data.Sessions
{
    /// <summary>
    /// Provides information about a <see cref="SessionEventDataResultEvent" />.
    /// </summary>
    public sealed class SessionEventsDataResultEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes the event args.
        /// </summary>
        /// <param name="compositeSessionController">The composite session controller associated with the result.</param>
        /// <param name="eventDataResult">The result of the call to GetDataSources for the events of compositeSessionController.</param>
        public SessionEventsDataResultEventArgs(ICompositeSessionController compositeSessionController, IEventDataResult eventDataResult)
        {
            // The result is paired with the controller it was produced for, so a handler can match
            // results to sessions; both are fixed once constructed.
            CompositeSessionController = compositeSessionController;
            EventDataResult = eventDataResult;
        }

        /// <summary>
        /// The composite session controller associated with the result.
        /// </summary>
        public ICompositeSessionController CompositeSessionController { get; private set; }

        /// <summary>
        /// The result of the call to GetDataSources for the events of compositeSessionController.
        /// </summary>
        public IEventDataResult EventDataResult { get; private set; }
    }
}
