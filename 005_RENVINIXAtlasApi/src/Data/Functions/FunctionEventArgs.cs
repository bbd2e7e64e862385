using System;

namespace RENVINIX.Atlas.Api.Data.Functions
{
    /// <summary>
    /// Event Args used for <see cref="FunctionSavedEvent"/> and <see cref="FunctionRemovedEvent"/>.
    /// </summary>
    public class FunctionEventArgs : EventArgs
    {
        /// <summary>
        /// FunctionEventArgs constructor.
        /// </summary>
        /// <param name="functionDefInstanceId">The unique identifier of the function.</param>
        public FunctionEventArgs(Guid functionDefInstanceId)
        {
            // Only the id is carried, so the same args type serves both the saved and the removed
            // events.
            FunctionDefinitionInstanceId = functionDefInstanceId;
        }

        /// <summary>
        /// Gets the unique identifier of the function.
        /// </summary>
        public Guid FunctionDefinitionInstanceId { get; }
    }
}
