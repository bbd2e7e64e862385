using RENVINIX.Atlas.Api.Core.Signals;

namespace RENVINIX.Atlas.Api.Signals
{
    /// <summary>
    /// A signal requesting all expressions be re-built. This is usually sent as a result of the <see cref="Sessions.ISessionController"/> being loaded.
    /// </summary>
    /// <remarks>The expressions will be rebuilt once in a deferred and batch manner.</remarks>
    public sealed class BuildAllFunctions : SignalBase
    {
        /// <summary>
        /// Carries no payload; it only asks for every expression to be rebuilt.
        /// </summary>
        public BuildAllFunctions() : base()
        {
            
        }
    }
}
