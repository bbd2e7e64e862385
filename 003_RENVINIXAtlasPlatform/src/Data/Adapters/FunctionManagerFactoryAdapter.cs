using RENVINIX.Atlas.Platform.Interfaces.Data.Adapters;
using MESL.SqlRace.Domain.Functions;

namespace RENVINIX.Atlas.Platform.Data.Adapters
{
    /// <summary>
    ///     Adapter for the UtilityDataProcessing (UDP) FunctionManagerFactory within MESL.SqlRace.Domain.
    /// </summary>
    internal class FunctionManagerFactoryAdapter : IFunctionManagerFactoryAdapter
    {
        #region IFunctionManagerFactoryAdapter Members

        /// <summary>
        /// Each call returns a new function manager from the library factory.
        /// </summary>
        public IFunctionManager Create() { return FunctionManagerFactory.Create(); }

        #endregion
    }
}
