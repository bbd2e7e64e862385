using System;

namespace RENVINIX.Atlas.Api.Data.Sessions
{
    /// <summary>
    /// Provides information about a ShowParameterGroupEvents
    /// </summary>
    public sealed class ShowParameterGroupEventArgs : EventArgs
    {
        /// <summary>
        /// Intitializes the event args.
        /// </summary>
        /// <param name="showParameterGroup">If true, show parameter group</param>
        public ShowParameterGroupEventArgs(bool showParameterGroup)
        {
            // True asks for the parameter group to be shown and false for it not to be; fixed once
            // constructed.
            ShowParameterGroup = showParameterGroup;
        }

        /// <summary>
        /// Indicates whether if the parameter group should be shown.
        /// </summary>
        public bool ShowParameterGroup { get; private set; }
    }
}
