using System;
using System.Threading.Tasks.Dataflow;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Data.Request;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Platform.Data.Request;
using RENVINIX.Atlas.Platform.Interfaces.Data.Request;
using RENVINIX.Atlas.Platform.Interfaces.Data.Workflows;

namespace RENVINIX.Atlas.Platform.Data.Client
{
    /// <summary>
    /// Provides factory methods to construct the dataflow pipelines that process data requests.
    /// </summary>
    internal sealed class RequestsPipelineFactory : IRequestsPipelineFactory
    {
        private readonly ICompositeDataWorkflow compositeDataWorkflow;
        private readonly ICompositeSampleDataWorkflow compositeSampleDataWorkflow;
        private readonly IDataflowBlockFactory dataflowBlockFactory;
        private readonly IDataStatisticsWorkflow dataStatisticsWorkflow;
        private readonly IDataWorkflow dataWorkflow;
        private readonly ISampleDataWorkflow sampleDataWorkflow;
        private readonly ISessionService sessionService;

        public RequestsPipelineFactory(ILogger logger, IDataWorkflow dataWorkflow, ISampleDataWorkflow sampleDataWorkflow,
            ICompositeDataWorkflow compositeDataWorkflow, ICompositeSampleDataWorkflow compositeSampleDataWorkflow,
            IDataStatisticsWorkflow dataStatisticsWorkflow, IDataflowBlockFactory dataflowBlockFactory, ISessionService sessionService)
        {
            this.dataWorkflow = dataWorkflow;
            this.sampleDataWorkflow = sampleDataWorkflow;
            this.compositeDataWorkflow = compositeDataWorkflow;
            this.dataflowBlockFactory = dataflowBlockFactory;
            this.compositeSampleDataWorkflow = compositeSampleDataWorkflow;
            this.dataStatisticsWorkflow = dataStatisticsWorkflow;
            this.sessionService = sessionService;
        }

        /// <summary>
        /// Composite data requests must be concrete CompositeDataRequest instances. Any other
        /// implementation makes the cast throw, which faults this block and, through completion
        /// propagation, the blocks after it.
        /// </summary>
        public ITargetBlock<(Guid requestId, ICompositeDataRequest request)> CreateCompositeDataRequestPipeline(Action<(Guid requestId, ICompositeDataResult response)> outputAction)
        {
            // Every pipeline shares this shape: start timing, fetch the data, stop timing, then
            // call the caller's callback with the request id and result. Timing covers retrieval
            // only because the stages run in this order.
            var executionBlockOptions = CreateExecutionBlockOptions();

            var inputBuffer =
                dataflowBlockFactory.CreateBuffer<(Guid requestId, ICompositeDataRequest request)>();
            var requestHandler =
                dataflowBlockFactory.CreateTransform<(Guid requestId, ICompositeDataRequest request),
                    (Guid requestId, ICompositeDataRequest request)>(request =>
                {
                    // This cast is repeated in the next block because each stage sees only the
                    // interface type carried in the tuple.
                    var compositeDataRequest = (CompositeDataRequest) request.request;
                    return (request.requestId, compositeDataWorkflow.StartMetric(compositeDataRequest));
                }, executionBlockOptions);
            var responseHandler =
                dataflowBlockFactory.CreateTransform<(Guid requestId, ICompositeDataRequest request),
                    (Guid requestId, ICompositeDataResult response)>(request =>
                {
                    var compositeDataRequest = (CompositeDataRequest) request.request;
                    // This is the only workflow call that is given the session service. The other
                    // pipelines fetch with the request alone.
                    return (request.requestId, compositeDataWorkflow.RetrieveData(compositeDataRequest, sessionService));
                }, executionBlockOptions);
            // StopMetric runs here, before the callback, so the measured time excludes whatever
            // the callback does. The block's output type matches the callback's input, so the
            // result continues on to it.
            var csvResultHandler =
                dataflowBlockFactory.CreateTransform<(Guid requestId, ICompositeDataResult response)>(results =>
                {
                    compositeDataWorkflow.StopMetric(results.response);
                }, executionBlockOptions);
            var outputBuffer =
                dataflowBlockFactory.CreateAction<(Guid requestId, ICompositeDataResult output)>(outputAction);

            // With PropagateCompletion set, completing or faulting the returned input buffer
            // completes or faults each linked block in turn, down to the callback block.
            var linkOptions = new DataflowLinkOptions {PropagateCompletion = true};
            
            inputBuffer.LinkTo(requestHandler, linkOptions);
            requestHandler.LinkTo(responseHandler, linkOptions);
            responseHandler.LinkTo(csvResultHandler, linkOptions);
            csvResultHandler.LinkTo(outputBuffer, linkOptions);

            // Only the head buffer is returned. Callers post to it and complete it, and the inner
            // blocks are reachable only through the links.
            return inputBuffer;
        }

        /// <summary>
        /// This has the same four stages as the composite data pipeline, but retrieval here takes
        /// no session service.
        /// </summary>
        public ITargetBlock<(Guid requestId, ICompositeSampleDataRequest request)> CreateCompositeSamplePipeline(Action<(Guid requestId, ICompositeSampleDataResult response)> outputAction)
        {
            var executionBlockOptions = CreateExecutionBlockOptions();

            var inputBuffer =
                dataflowBlockFactory.CreateBuffer<(Guid requestId, ICompositeSampleDataRequest request)>();
            var requestHandler =
                dataflowBlockFactory.CreateTransform<(Guid requestId, ICompositeSampleDataRequest request),
                    (Guid requestId, ICompositeSampleDataRequest request)>(request =>
                {
                    // Composite sample requests must be the concrete CompositeSampleDataRequest
                    // type. Otherwise the cast throws and faults the chain.
                    var compositeDataRequest = (CompositeSampleDataRequest) request.request;
                    return (request.requestId, compositeSampleDataWorkflow.StartMetric(compositeDataRequest));
                }, executionBlockOptions);
            var responseHandler =
                dataflowBlockFactory.CreateTransform<(Guid requestId, ICompositeSampleDataRequest request),
                    (Guid requestId, ICompositeSampleDataResult response)>(request =>
                {
                    var compositeDataRequest = (CompositeSampleDataRequest) request.request;
                    return (request.requestId, compositeSampleDataWorkflow.RetrieveData(compositeDataRequest));
                }, executionBlockOptions);
            var csvResultHandler =
                dataflowBlockFactory.CreateTransform<(Guid requestId, ICompositeSampleDataResult response)>(results =>
                {
                    compositeSampleDataWorkflow.StopMetric(results.response);
                }, executionBlockOptions);
            var outputBuffer =
                dataflowBlockFactory.CreateAction<(Guid requestId, ICompositeSampleDataResult output)>(outputAction);

            var linkOptions = new DataflowLinkOptions {PropagateCompletion = true};
            
            inputBuffer.LinkTo(requestHandler, linkOptions);
            requestHandler.LinkTo(responseHandler, linkOptions);
            responseHandler.LinkTo(csvResultHandler, linkOptions);
            csvResultHandler.LinkTo(outputBuffer, linkOptions);

            return inputBuffer;
        }

        /// <summary>
        /// The request flows through the chain as given. StartMetric's return value replaces it in
        /// the tuple for the retrieval stage.
        /// </summary>
        public ITargetBlock<(Guid requestId, IDataRequest request)> CreateDataRequestPipeline(
            Action<(Guid requestId, IDataResult result)> outputAction)
        {
            var executionBlockOptions = CreateExecutionBlockOptions();

            var inputBuffer = dataflowBlockFactory.CreateBuffer<(Guid requestId, IDataRequest request)>();
            var requestHandler =
                dataflowBlockFactory.CreateTransform<(Guid requestId, IDataRequest request),
                    (Guid requestId, IDataRequest request)>(
                    request => (request.requestId, dataWorkflow.StartMetric(request.request)),
                    executionBlockOptions);
            var responseHandler =
                dataflowBlockFactory.CreateTransform<(Guid requestId, IDataRequest request),
                    (Guid requestId, IDataResult response)>(
                    request => (request.requestId, dataWorkflow.RetrieveData(request.request)), executionBlockOptions);
            var csvResultHandler =
                dataflowBlockFactory.CreateTransform<(Guid requestId, IDataResult result)>(result =>
                {
                    dataWorkflow.StopMetric(result.result);
                }, executionBlockOptions);
            var outputBuffer =
                dataflowBlockFactory.CreateAction<(Guid requestId, IDataResult output)>(outputAction);

            var linkOptions = new DataflowLinkOptions {PropagateCompletion = true};

            inputBuffer.LinkTo(requestHandler, linkOptions);
            requestHandler.LinkTo(responseHandler, linkOptions);
            responseHandler.LinkTo(csvResultHandler, linkOptions);
            csvResultHandler.LinkTo(outputBuffer, linkOptions);

            return inputBuffer;
        }

        /// <summary>
        /// This pipeline has the same start, fetch and stop order, applied to statistics requests.
        /// </summary>
        public ITargetBlock<(Guid requestId, IDataStatisticsRequest request)> CreateDataStatisticsPipeline(
            Action<(Guid requestId, IDataStatisticsResult result)> outputAction)
        {
            var executionBlockOptions = CreateExecutionBlockOptions();
            var inputBuffer = dataflowBlockFactory.CreateBuffer<(Guid requestId, IDataStatisticsRequest request)>();
            var requestHandler =
                dataflowBlockFactory
                    .CreateTransform<(Guid requestId, IDataStatisticsRequest request),
                        (Guid requestId, IDataStatisticsRequest request)>(
                        request => (request.requestId, dataStatisticsWorkflow.StartMetric(request.request)),
                        executionBlockOptions);
            var responseHandler =
                dataflowBlockFactory
                    .CreateTransform<(Guid requestId, IDataStatisticsRequest request),
                        (Guid requestId, IDataStatisticsResult response)>(
                        request => (request.requestId, dataStatisticsWorkflow.RetrieveData(request.request)),
                        executionBlockOptions);
            var csvResultHandler =
                dataflowBlockFactory
                    .CreateTransform<(Guid requestId, IDataStatisticsResult result)>(result =>
                    {
                        dataStatisticsWorkflow.StopMetric(result.result);
                    }, executionBlockOptions);
            var outputBuffer =
                dataflowBlockFactory.CreateAction<(Guid requestId, IDataStatisticsResult output)>(outputAction);

            var linkOptions = new DataflowLinkOptions {PropagateCompletion = true};

            inputBuffer.LinkTo(requestHandler, linkOptions);
            requestHandler.LinkTo(responseHandler, linkOptions);
            responseHandler.LinkTo(csvResultHandler, linkOptions);
            csvResultHandler.LinkTo(outputBuffer, linkOptions);

            return inputBuffer;
        }

        /// <summary>
        /// This pipeline has the same start, fetch and stop order, applied to sample data requests.
        /// </summary>
        public ITargetBlock<(Guid requestId, ISampleDataRequest request)> CreateSampleRequestPipeline(
            Action<(Guid requestId, ISampleDataResult response)> outputAction)
        {
            var executionBlockOptions = CreateExecutionBlockOptions();

            var inputBuffer =
                dataflowBlockFactory.CreateBuffer<(Guid requestId, ISampleDataRequest request)>();
            var requestHandler =
                dataflowBlockFactory
                    .CreateTransform<(Guid requestId, ISampleDataRequest request),
                        (Guid requestId, ISampleDataRequest request)>(
                        request => (request.requestId, sampleDataWorkflow.StartMetric(request.request)),
                        executionBlockOptions);
            var responseHandler =
                dataflowBlockFactory.CreateTransform<(Guid requestId, ISampleDataRequest request),
                    (Guid requestId, ISampleDataResult response)>(
                    request => (request.requestId, sampleDataWorkflow.RetrieveData(request.request)),
                    executionBlockOptions);
            var csvResultHandler =
                dataflowBlockFactory.CreateTransform<(Guid requestId, ISampleDataResult result)>(result =>
                {
                    sampleDataWorkflow.StopMetric(result.result);
                }, executionBlockOptions);
            var outputBuffer =
                dataflowBlockFactory.CreateAction<(Guid requestId, ISampleDataResult output)>(outputAction);

            var linkOptions = new DataflowLinkOptions {PropagateCompletion = true};

            inputBuffer.LinkTo(requestHandler, linkOptions);
            requestHandler.LinkTo(responseHandler, linkOptions);
            responseHandler.LinkTo(csvResultHandler, linkOptions);
            csvResultHandler.LinkTo(outputBuffer, linkOptions);

            return inputBuffer;
        }

        /// <summary>
        /// A new options instance is made per pipeline and shared by its processing blocks. The
        /// buffer and callback blocks are created without it.
        /// </summary>
        private static ExecutionDataflowBlockOptions CreateExecutionBlockOptions()
        {
            // Up to one item per processor runs concurrently in each block. With ordering off,
            // results can reach the callback in a different order than requests were posted, so
            // callers must match them by request id rather than by position.
            return new ExecutionDataflowBlockOptions
            {
                MaxDegreeOfParallelism = Environment.ProcessorCount,
                EnsureOrdered =  false
            };
        }
    }
}
