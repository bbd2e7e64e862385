using System;
using System.Collections.Generic;

namespace RENVINIX.Atlas.Api.Data.Parameters
{
    /// <summary>
    /// Provides information about a ParameterControllers event containing a collection of <see cref="ParameterControllers" />.
    /// </summary>
    public class ParameterControllersEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes the event args.
        /// </summary>
        /// <param name="parameterControllers">The parameters whose data changed.</param>
        public ParameterControllersEventArgs(IReadOnlyList<IParameterController> parameterControllers)
        {
            // The list is stored as given, not copied; being read-only through this type does not
            // stop its owner changing it.
            ParameterControllers = parameterControllers;
        }

        /// <summary>
        /// The parameters whose data changed.
        /// </summary>
        public IReadOnlyList<IParameterController> ParameterControllers { get; private set; }
    }
}
