using RENVINIX.Atlas.Api.Data.Request;
using RENVINIX.Atlas.Client.Platform.Data;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Client.Platform.Factories
{
    /// <summary>
    /// Factory for creating client data objects
    /// </summary>
    internal interface IClientDataFactory
    {
        /// <summary>
        /// Create a composite result
        /// </summary>
        /// <param name="results">Results to create the composite from</param>
        /// <returns></returns>
        ICompositeResult CreateCompositeResult(RENVINIX.Atlas.Platform.Interfaces.Data.Request.ICompositeDataResult results);

        /// <summary>
        /// Create a composite result
        /// </summary>
        /// <param name="results"></param>
        /// <returns></returns>
        ICompositeResult CreateCompositeResult(RENVINIX.Atlas.Platform.Interfaces.Data.Request.ICompositeSampleDataResult results);

        /// <summary>
        /// Create a result
        /// </summary>
        /// <param name="parameterValues"></param>
        /// <param name="request"></param>
        /// <returns></returns>
        IResult CreateResult(ParameterValues parameterValues, IBaseRequest request);

        /// <summary>
        /// Create a result
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        IResult CreateResult(ISampleDataResult result);

        /// <summary>
        /// Create a result
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        IResult CreateResult(IDataResult result);

        /// <summary>
        /// Create a statistics result
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        IStatisticsResult CreateStatisticsResult(IDataStatisticsResult result);
    }
}
