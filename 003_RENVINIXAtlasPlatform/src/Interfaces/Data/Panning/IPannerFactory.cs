using RENVINIX.Atlas.Api.Data.Panning;

namespace RENVINIX.Atlas.Platform.Interfaces.Data.Panning
{
    /// <summary>
    /// A wrapper around creation of the IPanner for the client's use.
    /// </summary>
    interface IPannerFactory
    {
        /// <summary>
        /// Each call gives a new panner.
        /// </summary>
        IPanner Create();
    }
}
