using RENVINIX.Atlas.Api.Data.Request;
using RENVINIX.Atlas.Platform.Interfaces.Data.Request;
using System.Threading.Tasks.Dataflow;

namespace RENVINIX.Atlas.Platform.Data.Client;

/// <summary>
/// Each pipeline accepts (Guid, request) pairs and hands (Guid, result) pairs to outputAction, and
/// the Guid travels with each item so a result can be matched to its request. Items go in through
/// the Dataflow Post or SendAsync, and Complete stops the block accepting more. A request a stage fails
/// on goes to failureAction instead, with the exception.
/// </summary>
internal interface IRequestsPipelineFactory
{
    ITargetBlock<(Guid requestId, ICompositeDataRequest request)> CreateCompositeDataRequestPipeline(
        Action<(Guid requestId, ICompositeDataResult response)> outputAction, Action<Guid, ICompositeDataRequest, Exception> failureAction);

    ITargetBlock<(Guid requestId, ICompositeSampleDataRequest request)> CreateCompositeSamplePipeline(
        Action<(Guid requestId, ICompositeSampleDataResult response)> outputAction, Action<Guid, ICompositeSampleDataRequest, Exception> failureAction);

    ITargetBlock<(Guid requestId, IDataRequest request)> CreateDataRequestPipeline(
        Action<(Guid requestId, IDataResult result)> outputAction, Action<Guid, IDataRequest, Exception> failureAction);

    ITargetBlock<(Guid requestId, IDataStatisticsRequest request)> CreateDataStatisticsPipeline(
        Action<(Guid requestId, IDataStatisticsResult result)> outputAction, Action<Guid, IDataStatisticsRequest, Exception> failureAction);

    ITargetBlock<(Guid requestId, ISampleDataRequest request)> CreateSampleRequestPipeline(
        Action<(Guid requestId, ISampleDataResult response)> outputAction, Action<Guid, ISampleDataRequest, Exception> failureAction);
}
