using MESL.SqlRace.Domain.Functions;

namespace RENVINIX.Atlas.Platform.Interfaces.Data.Adapters
{
    /// <summary>
    /// Adapter to the SqlRace FunctionFactory.
    /// </summary>
    interface IFunctionFactoryAdapter
    {
        /// <summary>
        /// Creates a new processor reference provider from the SqlRace function factory.
        /// </summary>
        IProcessorReferenceProvider CreateProcessorReferenceProvider();
    }
}
