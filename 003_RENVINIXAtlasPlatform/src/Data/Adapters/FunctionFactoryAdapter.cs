using RENVINIX.Atlas.Platform.Interfaces.Data.Adapters;

// ReSharper disable once InconsistentNaming - UDP name

namespace RENVINIX.Atlas.Platform.Data.Adapters
{
    /// <summary>
    /// Adapter for the UtilityDataProcessing (UDP) FunctionFactory within MESL.SqlRace.Domain.
    /// </summary>
    internal sealed class FunctionFactoryAdapter: IFunctionFactoryAdapter
    {
        #region IFunctionFactoryAdapter Members

        /// <summary>
        /// Each call creates a new provider; nothing is cached.
        /// </summary>
        public MESL.SqlRace.Domain.Functions.IProcessorReferenceProvider CreateProcessorReferenceProvider() { return MESL.SqlRace.Domain.Functions.FunctionsFactory.CreateProcessorReferenceProvider(); }

        #endregion
    }
}
