using System;

namespace RENVINIX.Atlas.Api.Data.Parameters
{
    /// <summary>
    /// Event args used for ParameterFirstNaNDiscoveredEvent.
    /// </summary>
    public class ParameterControllerEventArgs : EventArgs
    {
        /// <summary>
        /// Initailizes ParameterControllerEventArgs with a paramaterController.
        /// </summary>
        public ParameterControllerEventArgs(IParameterController parameter, IParameterSetController parameterSetController = null)
        {
            Parameter = parameter;
            // The set controller is optional and stays null when not passed, so handlers check it
            // before use.
            ParameterSetController = parameterSetController;
        }

        /// <summary>
        /// Gets the parameter controller associated with the event.
        /// </summary>
        public IParameterController Parameter { get; private set; }

        /// <summary>
        /// Gets the associated parameter set controller.
        /// </summary>
        public IParameterSetController ParameterSetController { get; private set; }
    }
}
