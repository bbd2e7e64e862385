using System;

namespace RENVINIX.Atlas.Api.Data.Functions
{
    /// <summary>
    /// Event Args used for <see cref="FunctionSavedEvent"/>.
    /// </summary>
    public class FunctionSavedEventArgs : EventArgs
    {
        /// <summary>
        /// FunctionSavedEventArgs constructor.
        /// </summary>
        /// <param name="functionDefinition">The function definition that was saved.</param>
        public FunctionSavedEventArgs(IFunctionDefinition functionDefinition)
        {
            // Carries the whole saved definition rather than just its id; it is get-only and set
            // once here.
            FunctionDefinition = functionDefinition;
        }

        /// <summary>
        /// Gets the function definition that was saved.
        /// </summary>
        public IFunctionDefinition FunctionDefinition { get; }
    }
}
