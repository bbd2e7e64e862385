using System.Collections.Generic;

namespace RENVINIX.Atlas.Api.Data.Parameters
{
    /// <summary>
    /// Provides information about a change in index of the for the ordered collection of <see cref="IParameterSetController" />.
    /// </summary>
    public class ParameterSetControllersIndexChangeEventArgs : ParameterSetControllersEventArgs
    {
        /// <summary>
        /// Initializes the event args.
        /// </summary>
        public ParameterSetControllersIndexChangeEventArgs(IReadOnlyList<IParameterSetController> parameterSetControllers, int firstIndexChanged) : base(parameterSetControllers)
        {
            // The list is stored by the base class; the index is not checked against the list's
            // range.
            FirstIndexChanged = firstIndexChanged;
        }

        /// <summary>
        /// The first index in the collection that changed.
        /// </summary>
        public int FirstIndexChanged { get; private set; }
    }
}
