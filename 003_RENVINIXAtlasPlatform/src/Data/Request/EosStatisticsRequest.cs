/*
 * Bundles the inputs of an EOS statistics request: a reference statistics request, a live flag,
 * and the parameter controllers for the lap. All three values are set once, in the constructor.
 */
using System.Collections.Generic;
using RENVINIX.Atlas.Api.Data.Parameters;
using RENVINIX.Atlas.Api.Data.Request;

namespace RENVINIX.Atlas.Platform.Data.Request
{
    /// <summary>
    /// An EOS statistics request.
    /// </summary>
    internal class EosStatisticsRequest : IEosStatisticsRequest
    {
        public EosStatisticsRequest(IDataStatisticsRequest referenceStatistic, bool isLive, IReadOnlyList<IParameterController> eosParameterForLap)
        {
            ReferenceStatistic = referenceStatistic;
            IsLive = isLive;
            // The list reference is stored as passed, without a copy, and a null list is accepted.
            EosParametersForLap = eosParameterForLap;
        }

        public IDataStatisticsRequest ReferenceStatistic { get; }

        public bool IsLive { get; }

        public IReadOnlyList<IParameterController> EosParametersForLap { get; }
    }
}
