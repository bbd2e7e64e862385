using RENVINIX.Atlas.Api.Data.Request;
using RENVINIX.Atlas.Platform.Interfaces.Data.Request;
using System.Threading.Tasks.Dataflow;

namespace RENVINIX.Atlas.Platform.Data.Client;

/// <summary>
/// Each pipeline accepts (Guid, request) pairs and hands (Guid, result) pairs to outputAction, and
/// the Guid travels with each item so a result can be matched to its request. Items go in through
/// the Dataflow Post or SendAsync, and Complete stops the block accepting more.
/// </summary>
internal interface IRequestsPipelineFactory
{
    ITargetBlock<ValueTuple<Guid, ICompositeDataRequest>> CreateCompositeDataRequestPipeline(
        Action<ValueTuple<Guid, ICompositeDataResult>> outputAction);

    ITargetBlock<ValueTuple<Guid, ICompositeSampleDataRequest>> CreateCompositeSamplePipeline(
        Action<ValueTuple<Guid, ICompositeSampleDataResult>> outputAction);

    ITargetBlock<ValueTuple<Guid, IDataRequest>> CreateDataRequestPipeline(
        Action<ValueTuple<Guid, IDataResult>> outputAction);

    ITargetBlock<ValueTuple<Guid, IDataStatisticsRequest>> CreateDataStatisticsPipeline(
        Action<ValueTuple<Guid, IDataStatisticsResult>> outputAction);

    ITargetBlock<(Guid requestId, ISampleDataRequest request)> CreateSampleRequestPipeline(
        Action<(Guid requestId, ISampleDataResult response)> outputAction);
}
