using System.Threading;
using RENVINIX.Atlas.Api.Core.Signals;

namespace RENVINIX.Atlas.Api.Signals
{
    /// <summary>
    /// A signal to notify the system that a change has been made to all parameters.
    /// </summary>
    /// <remarks>e.g. Adding an expression/function at the top level will cause this signal to be sent.</remarks>
    public sealed class AllParametersBatchOperation : SignalBase
    {
        /// <param name="type">The type of change that occurred.</param>
        /// <param name="token">A cancellation token for the operation.</param>
        public AllParametersBatchOperation(AllParametersBatchOperationType type, CancellationToken token)
        {
            // Type says what kind of change touched all parameters; receivers branch on it.
            Type = type;
            // Receivers should observe this token so a long batch over all parameters can be
            // cancelled.
            Token = token;
        }

        /// <summary>
        /// A cancellation token for the operation.
        /// </summary>
        public CancellationToken Token { get; }

        /// <summary>
        /// The type of change that occurred.
        /// </summary>
        public AllParametersBatchOperationType Type { get; } 
    }
}
