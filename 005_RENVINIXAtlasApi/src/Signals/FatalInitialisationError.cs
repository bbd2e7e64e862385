using RENVINIX.Atlas.Api.Core.Signals;

namespace RENVINIX.Atlas.Api.Signals
{
    /// <summary>
    /// A fatal error occurred during system initialisation.
    /// </summary>
    public sealed class FatalInitialisationError : SignalBase
    {
        /// <summary>
        /// Carries no details of the error, only that initialisation failed.
        /// </summary>
        public FatalInitialisationError()
        {

        }
    }
}
