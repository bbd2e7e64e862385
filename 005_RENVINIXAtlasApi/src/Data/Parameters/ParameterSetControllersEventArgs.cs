using System;
using System.Collections.Generic;

namespace RENVINIX.Atlas.Api.Data.Parameters
{
    /// <summary>
    /// Provides information about a ParameterSetControllers event containing a collection of <see cref="ParameterSetControllers" />.
    /// </summary>
    public class ParameterSetControllersEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes the event args.
        /// </summary>
        /// <param name="parameterSetControllers">The parameter sets that changed.</param>
        public ParameterSetControllersEventArgs(IReadOnlyList<IParameterSetController> parameterSetControllers)
        {
            // The list is stored as given, not copied; being read-only here does not stop its
            // owner changing it.
            ParameterSetControllers = parameterSetControllers;
        }

        /// <summary>
        /// The parameter sets that changed.
        /// </summary>
        public IReadOnlyList<IParameterSetController> ParameterSetControllers { get; private set; }
    }
}
