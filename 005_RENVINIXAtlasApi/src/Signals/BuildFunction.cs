using RENVINIX.Atlas.Api.Core.Signals;

namespace RENVINIX.Atlas.Api.Signals
{
    /// <summary>
    /// Request that a single expression be built. Only the requested expression will be rebuilt.
    /// </summary>
    public sealed class BuildFunction : SignalBase<BuildFunctionMessage>
    {
        /// <summary>
        /// Only the expression named in the message is rebuilt, not all expressions.
        /// </summary>
        public BuildFunction(BuildFunctionMessage data) : base(data)
        {
            
        }
    }
}
