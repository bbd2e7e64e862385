using System;

namespace RENVINIX.Atlas.Api.Data.Parameters
{
    /// <summary>
    /// Event args used for ParameterValueChangedEvent.
    /// </summary>
    public class ParameterValueChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Initailizes ParameterValueChangedEventArgs with a instanceIdentifier.
        /// </summary>
        public ParameterValueChangedEventArgs(Guid instanceIdentifier)
        {
            // Only the instance identifier is carried, not the new value; it is fixed once
            // constructed.
            InstanceIdentifier = instanceIdentifier;
        }

        /// <summary>
        /// Gets the InstanceIdentifier.
        /// </summary>
        public Guid InstanceIdentifier { get; private set; }
    }
}
