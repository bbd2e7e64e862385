/*
 * Builds request objects, each tagged with a caller-supplied requestId Guid. Composite variants
 * take a CompositeSessionContainerKey with an IParameterSetController, and single variants take an
 * IParameterController. Data requests return IRequest, sample requests return IBaseRequest, and
 * the statistics request returns IDataStatisticsRequest.
 */
using RENVINIX.Atlas.Api.Data.Parameters;
using RENVINIX.Atlas.Api.Data.Request;
using SELNEVO.Core;

using System;

namespace RENVINIX.Atlas.Api.Data.Factories
{
    public interface IRequestsFactory
    {
        IRequest CreateCompositeDataRequest(Guid requestId, CompositeSessionContainerKey compositeSessionContainerKey, IParameterSetController parameterSetController, IDataRange dataRange, SampleMode sampleMode);
        /// <summary>
        /// Each sample request comes as a pair of overloads, one of which adds an explicit
        /// sampleCount before the SampleDirection.
        /// </summary>
        IBaseRequest CreateCompositeSampleRequest(Guid requestId, CompositeSessionContainerKey compositeSessionContainerKey, IParameterSetController parameterSetController, IDataRange dataRange, SampleDirection sampleDirection);
        IBaseRequest CreateCompositeSampleRequest(Guid requestId, CompositeSessionContainerKey compositeSessionContainerKey, IParameterSetController parameterSetController, IDataRange dataRange, int sampleCount, SampleDirection sampleDirection);
        /// <summary>
        /// Takes no session key at all, unlike the other methods.
        /// </summary>
        IRequest CreateDataRequest(Guid requestId, IParameterController parameterController, IDataRange dataRange, SampleMode sampleMode);
        /// <summary>
        /// StatisticOption is a flags enum, so options combine; for example, Min | Max passes 6.
        /// </summary>
        IDataStatisticsRequest CreateDataStatisticsRequest(Guid requestId, CompositeSessionContainerKey compositeSessionContainerKey, IParameterSetController parameterSetController, IDataRange dataRange, ILap lap, StatisticLevel statisticLevel, StatisticOption statisticOption);
        IBaseRequest CreateSampleRequest(Guid requestId, CompositeSessionKey compositeSessionKey, IParameterController parameterController, IDataRange dataRange, SampleDirection sampleDirection);
        IBaseRequest CreateSampleRequest(Guid requestId, CompositeSessionKey compositeSessionKey, IParameterController parameterController, IDataRange dataRange, int sampleCount, SampleDirection sampleDirection);
    }
}
