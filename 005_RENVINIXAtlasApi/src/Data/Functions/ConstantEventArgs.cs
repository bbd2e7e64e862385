using System;

namespace RENVINIX.Atlas.Api.Data.Functions
{
    /// <summary>
    /// Event Args used for <see cref="KeyConstantSavedEvent"/>.
    /// </summary>
    public class ConstantEventArgs : EventArgs
    {
        /// <summary>
        /// ConstantEventArgs constructor.
        /// </summary>
        /// <param name="identifier">The constant name of the constant.</param>
        public ConstantEventArgs(string identifier)
        {
            // The identifier is stored as given, with no null check, and cannot change afterwards.
            Identifier = identifier;
        }

        /// <summary>
        /// Gets the constant name of the constant.
        /// </summary>
        public string Identifier { get; }
    }
}
