using System;

namespace RENVINIX.Atlas.Api.Data.Parameters
{
    /// <summary>
    /// Provides information about a ParameterControllers event containing a collection of <see cref="ParameterSetControllers" />.
    /// </summary>
    public class ParameterSetControllerEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes the event args.
        /// </summary>
        /// <param name="parameterSetController">The parameter set controller.</param>
        public ParameterSetControllerEventArgs(IParameterSetController parameterSetController)
        {
            // Stored as given, with no null check; the private setter keeps it fixed once
            // constructed.
            ParameterSetController = parameterSetController;
        }

        /// <summary>
        /// The parameter set that changed.
        /// </summary>
        public IParameterSetController ParameterSetController { get; private set; }
    }
}
