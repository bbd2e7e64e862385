using RENVINIX.Atlas.Api.Data.Parameters;
using RENVINIX.Atlas.Client.Platform.Parameters;

namespace RENVINIX.Atlas.Client.Platform.Factories
{
    /// <summary>
    /// Client factory for common parameter operations
    /// </summary>
    internal interface IClientParameterFactory
    {
        /// <summary>
        /// Create the event args
        /// </summary>
        /// <param name="args"></param>
        ParameterEventArgs CreateParameterEventArgs(ParameterControllerEventArgs args);
    }
}
