using System;

namespace RENVINIX.Atlas.Api.Data.Parameters
{
    /// <summary>
    /// Provides information about a scope identifier level event.
    /// </summary>
    public class ParameterIdentifierEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes the event arguments.
        /// </summary>
        /// <param name="identifier">The identifier no the event arguments.</param>
        public ParameterIdentifierEventArgs(string identifier)
        {
            // The identifier is stored as given, with no null or empty check.
            Identifier = identifier;
        }
        
        /// <summary>
        /// Gets the identifier.
        /// </summary>
        public string Identifier { get; private set; }
    }
}
