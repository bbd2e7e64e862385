/*
 * Builds TPL Dataflow pipelines for five kinds of data request, all wired the same way: input
 * buffer, a stage that starts a metric, a stage that retrieves data, a block that stops the
 * metric, and a final block that hands each result to the caller's outputAction. The caller posts
 * (requestId, request) tuples to the returned head block. Completion and faults flow down the
 * chain through the links. A request that throws in either stage is reported through failureAction
 * and dropped, while the others carry on. Blocks run items in parallel and do not keep input
 * order.
 */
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
        /// <summary>
        /// One workflow per pipeline kind. Each pipeline uses its workflow's StartMetric,
        /// RetrieveData and StopMetric in that order.
        /// </summary>
        private readonly ICompositeDataWorkflow compositeDataWorkflow;
        private readonly ICompositeSampleDataWorkflow compositeSampleDataWorkflow;
        private readonly IDataflowBlockFactory dataflowBlockFactory;
        private readonly IDataStatisticsWorkflow dataStatisticsWorkflow;
        private readonly IDataWorkflow dataWorkflow;
        private readonly ISampleDataWorkflow sampleDataWorkflow;
        /// <summary>
        /// Used only by the composite data pipeline, where it is passed to RetrieveData.
        /// </summary>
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
        /// implementation makes the cast throw, which fails that request through failureAction.
        /// </summary>
        public ITargetBlock<(Guid requestId, ICompositeDataRequest request)> CreateCompositeDataRequestPipeline(Action<(Guid requestId, ICompositeDataResult response)> outputAction, Action<Guid, ICompositeDataRequest, Exception> failureAction)
        {
            // The same settings are used by both stages and the StopMetric block, so each of them
            // can work on up to ProcessorCount requests at once.
            var executionBlockOptions = CreateExecutionBlockOptions();

            var inputBuffer =
                dataflowBlockFactory.CreateBuffer<(Guid requestId, ICompositeDataRequest request)>();
            var requestHandler =
                CreateStage<ICompositeDataRequest, ICompositeDataRequest>(request =>
                {
                    var compositeDataRequest = (CompositeDataRequest) request;
                    // The value returned by StartMetric, not the original request, is what the
                    // retrieve stage receives.
                    return compositeDataWorkflow.StartMetric(compositeDataRequest);
                }, failureAction, executionBlockOptions);
            var responseHandler =
                CreateStage<ICompositeDataRequest, ICompositeDataResult>(request =>
                {
                    var compositeDataRequest = (CompositeDataRequest) request;
                    // If RetrieveData throws, the request is reported to failureAction and never
                    // reaches StopMetric, so its metric is not stopped here.
                    return compositeDataWorkflow.RetrieveData(compositeDataRequest, sessionService);
                }, failureAction, executionBlockOptions);
            var csvResultHandler =
                dataflowBlockFactory.CreateTransform<(Guid requestId, ICompositeDataResult response)>(results =>
                {
                    // Runs after a successful retrieval. Its link to outputBuffer below is the
                    // only path from here to outputAction.
                    compositeDataWorkflow.StopMetric(results.response);
                }, executionBlockOptions);
            var outputBuffer =
                dataflowBlockFactory.CreateAction<(Guid requestId, ICompositeDataResult output)>(outputAction);

            // With PropagateCompletion, completing the returned head block completes each
            // downstream block in turn once its queue drains. A fault in any block is also passed
            // on to the blocks after it.
            var linkOptions = new DataflowLinkOptions {PropagateCompletion = true};
            
            // The link order fixes the processing order of every request: start, retrieve, stop,
            // output.
            inputBuffer.LinkTo(requestHandler, linkOptions);
            requestHandler.LinkTo(responseHandler, linkOptions);
            responseHandler.LinkTo(csvResultHandler, linkOptions);
            csvResultHandler.LinkTo(outputBuffer, linkOptions);

            // Only the head is returned, so its Completion covers the input buffer alone and not
            // the later stages or outputAction.
            return inputBuffer;
        }

        public ITargetBlock<(Guid requestId, ICompositeSampleDataRequest request)> CreateCompositeSamplePipeline(Action<(Guid requestId, ICompositeSampleDataResult response)> outputAction, Action<Guid, ICompositeSampleDataRequest, Exception> failureAction)
        {
            var executionBlockOptions = CreateExecutionBlockOptions();

            var inputBuffer =
                dataflowBlockFactory.CreateBuffer<(Guid requestId, ICompositeSampleDataRequest request)>();
            var requestHandler =
                CreateStage<ICompositeSampleDataRequest, ICompositeSampleDataRequest>(request =>
                {
                    // Composite sample requests must be the concrete CompositeSampleDataRequest
                    // type. Otherwise the cast throws and the request fails.
                    var compositeDataRequest = (CompositeSampleDataRequest) request;
                    // The cast comes before StartMetric, so a request of the wrong type is
                    // rejected before any metric starts.
                    return compositeSampleDataWorkflow.StartMetric(compositeDataRequest);
                }, failureAction, executionBlockOptions);
            var responseHandler =
                CreateStage<ICompositeSampleDataRequest, ICompositeSampleDataResult>(request =>
                {
                    var compositeDataRequest = (CompositeSampleDataRequest) request;
                    // Unlike the composite data pipeline, this retrieval gets no session service.
                    return compositeSampleDataWorkflow.RetrieveData(compositeDataRequest);
                }, failureAction, executionBlockOptions);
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

        public ITargetBlock<(Guid requestId, IDataRequest request)> CreateDataRequestPipeline(
            Action<(Guid requestId, IDataResult result)> outputAction, Action<Guid, IDataRequest, Exception> failureAction)
        {
            var executionBlockOptions = CreateExecutionBlockOptions();

            var inputBuffer = dataflowBlockFactory.CreateBuffer<(Guid requestId, IDataRequest request)>();
            var requestHandler =
                CreateStage<IDataRequest, IDataRequest>(dataWorkflow.StartMetric, failureAction, executionBlockOptions);
            var responseHandler =
                CreateStage<IDataRequest, IDataResult>(dataWorkflow.RetrieveData, failureAction, executionBlockOptions);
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

        public ITargetBlock<(Guid requestId, IDataStatisticsRequest request)> CreateDataStatisticsPipeline(
            Action<(Guid requestId, IDataStatisticsResult result)> outputAction, Action<Guid, IDataStatisticsRequest, Exception> failureAction)
        {
            var executionBlockOptions = CreateExecutionBlockOptions();
            var inputBuffer = dataflowBlockFactory.CreateBuffer<(Guid requestId, IDataStatisticsRequest request)>();
            var requestHandler =
                CreateStage<IDataStatisticsRequest, IDataStatisticsRequest>(dataStatisticsWorkflow.StartMetric, failureAction, executionBlockOptions);
            var responseHandler =
                CreateStage<IDataStatisticsRequest, IDataStatisticsResult>(dataStatisticsWorkflow.RetrieveData, failureAction, executionBlockOptions);
            var csvResultHandler =
                dataflowBlockFactory
                    .CreateTransform<(Guid requestId, IDataStatisticsResult result)>(result =>
                    {
                        // StopMetric receives only the result, not the request id.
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

        public ITargetBlock<(Guid requestId, ISampleDataRequest request)> CreateSampleRequestPipeline(
            Action<(Guid requestId, ISampleDataResult response)> outputAction, Action<Guid, ISampleDataRequest, Exception> failureAction)
        {
            var executionBlockOptions = CreateExecutionBlockOptions();

            var inputBuffer =
                dataflowBlockFactory.CreateBuffer<(Guid requestId, ISampleDataRequest request)>();
            var requestHandler =
                CreateStage<ISampleDataRequest, ISampleDataRequest>(sampleDataWorkflow.StartMetric, failureAction, executionBlockOptions);
            var responseHandler =
                CreateStage<ISampleDataRequest, ISampleDataResult>(sampleDataWorkflow.RetrieveData, failureAction, executionBlockOptions);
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
        /// A stage that hands a request it fails on, with the exception, to failureAction and drops
        /// it, so the pipeline goes on serving the requests after it.
        /// </summary>
        private static IPropagatorBlock<(Guid requestId, TIn request), (Guid requestId, TOut response)> CreateStage<TIn, TOut>(
            Func<TIn, TOut> stage, Action<Guid, TIn, Exception> failureAction, ExecutionDataflowBlockOptions executionBlockOptions)
        {
            // A TransformManyBlock can emit zero items for an input, so a failed request just
            // yields nothing instead of faulting the block. For example, if requests A, B and C
            // are posted and B throws, failureAction gets B and its exception, and only A and C
            // reach the next stage.
            return new TransformManyBlock<(Guid requestId, TIn request), (Guid requestId, TOut response)>(item =>
            {
                try
                {
                    // The success path wraps the single result in a one-element array and keeps
                    // the request id paired with it.
                    return new[] { (item.requestId, stage(item.request)) };
                }
                catch (Exception exception)
                {
                    // This call runs inside the block's delegate. If failureAction itself throws,
                    // the exception escapes and faults this block, and through PropagateCompletion
                    // every block after it.
                    failureAction(item.requestId, item.request, exception);
                    return Array.Empty<(Guid, TOut)>();
                }
            }, executionBlockOptions);
        }

        /// <summary>
        /// A new options object is made for each pipeline. With 8 processors, each block runs up to
        /// 8 items at once. EnsureOrdered false lets a quick request pass a slow one, so outputs
        /// can arrive in a different order than they were posted.
        /// </summary>
        private static ExecutionDataflowBlockOptions CreateExecutionBlockOptions()
        {
            return new ExecutionDataflowBlockOptions
            {
                MaxDegreeOfParallelism = Environment.ProcessorCount,
                EnsureOrdered =  false
            };
        }
    }
}
