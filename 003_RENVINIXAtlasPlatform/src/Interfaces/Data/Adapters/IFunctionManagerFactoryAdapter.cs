/*
 * Factory with one Create method that returns an IFunctionManager.
 */
using MESL.SqlRace.Domain.Functions;

namespace RENVINIX.Atlas.Platform.Interfaces.Data.Adapters
{
    interface IFunctionManagerFactoryAdapter
    {
        IFunctionManager Create();
    }
}
