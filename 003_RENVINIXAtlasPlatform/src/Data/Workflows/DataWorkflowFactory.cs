/*
 * Builds TPL Dataflow pipelines that carry each kind of data or statistics request through the
 * same four stages: StartMetric, RetrieveData, UpdateParameter and StopMetric. Each stage calls a
 * step provider injected into the constructor. Each Create method makes fresh blocks, links an
 * input buffer through the four stages into a null target, and returns a long-running workflow
 * that exposes only that buffer. Completion propagates down the chain, so completing the input
 * lets every stage drain and finish in turn. Every stage is passed to AddExceptionLogging with a
 * label, the logger and an error action; that action sends a faulted signal specific to its
 * pipeline on the shared signal bus.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks.Dataflow;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Data.Request;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Platform.Data.Request;
using RENVINIX.Atlas.Platform.Data.Signals;
using RENVINIX.Atlas.Platform.Interfaces.Data.Request;
using RENVINIX.Atlas.Platform.Interfaces.Data.Workflows;

namespace RENVINIX.Atlas.Platform.Data.Workflows
{
    /// <summary>
    /// Every field is readonly and set in the constructor, so the Create methods can be called any
    /// number of times. Each call yields a pipeline with its own blocks and options, but all
    /// pipelines of one kind share the same injected step provider, logger and signal bus.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal sealed class DataWorkflowFactory : IDataWorkflowFactory
    {
        /// <summary>
        /// Step provider for the batch statistics pipeline. Each stage may run up to
        /// Environment.ProcessorCount deliveries at once, so its methods can be entered
        /// concurrently on this single instance.
        /// </summary>
        private readonly IBatchDataStatisticsWorkflow batchDataStatisticsWorkflow;
        /// <summary>
        /// This and the other Action&lt;AggregateException&gt; fields are built once in the
        /// constructor. One error action belongs to each pipeline, and all four stages of that
        /// pipeline receive it.
        /// </summary>
        private readonly Action<AggregateException> batchStatisticsErrorAction;
        private readonly Action<AggregateException> compositeBatchDataErrorAction;
        private readonly ICompositeBatchDataWorkflow compositeBatchDataWorkflow;
        private readonly Action<AggregateException> compositeBatchSampleDataErrorAction;
        private readonly ICompositeBatchSampleDataWorkflow compositeBatchSampleDataWorkflow;
        /// <summary>
        /// Used only by the composite data pipeline, where it is passed as an extra argument to
        /// RetrieveData.
        /// </summary>
        private readonly ISessionService sessionService;
        private readonly Action<AggregateException> compositeDataErrorAction;
        private readonly ICompositeSampleDataWorkflow compositeSampleDataWorkflow;
        private readonly Action<AggregateException> compositeSampleDataErrorAction;
        private readonly ICompositeDataWorkflow compositeDataWorkflow;
        private readonly Action<AggregateException> dataErrorAction;
        private readonly IDataStatisticsWorkflow dataStatisticsWorkflow;
        private readonly IDataWorkflow dataWorkflow;
        /// <summary>
        /// Creates the input buffer and the four stage blocks of every pipeline. The null target at
        /// the end is made directly through DataflowBlock, not through this factory.
        /// </summary>
        private readonly IDataflowBlockFactory dataflowBlockFactory;
        private readonly ILogger logger;
        private readonly Action<AggregateException> sampleDataErrorAction;
        private readonly ISampleDataWorkflow sampleDataWorkflow;
        /// <summary>
        /// Step provider for the pipeline built by CreateEosStatisticsWorkflow. Its field name
        /// drops the Batch prefix of its interface.
        /// </summary>
        private readonly IBatchEosStatisticsWorkflow eosStatisticsWorkflow;
        private readonly Action<AggregateException> eosStatisticsErrorAction;
        /// <summary>
        /// Shared by all nine error actions. Each action reads this field when the action runs, not
        /// when it is created.
        /// </summary>
        private readonly ISignalBus signalBus;
        private readonly Action<AggregateException> statisticsErrorAction;

        /// <summary>
        /// The thirteen parameters are stored unchanged; nothing here checks them for null. A
        /// missing step provider would surface only when a request reaches the stage that calls it.
        /// </summary>
        public DataWorkflowFactory(IDataWorkflow dataWorkflow,
            ISampleDataWorkflow sampleDataWorkflow,
            IDataStatisticsWorkflow dataStatisticsWorkflow,
            IBatchDataStatisticsWorkflow batchDataStatisticsWorkflow,
            IDataflowBlockFactory dataflowBlockFactory,
            ICompositeDataWorkflow compositeDataWorkflow,
            ICompositeSampleDataWorkflow compositeSampleDataWorkflow,
            ICompositeBatchDataWorkflow compositeBatchDataWorkflow,
            ICompositeBatchSampleDataWorkflow compositeBatchSampleDataWorkflow,
            IBatchEosStatisticsWorkflow eosStatisticsWorkflow,
            ISessionService sessionService,
            ILogger logger,
            ISignalBus signalBus)
        {
            // All dependencies are assigned before the error actions are built. The lambdas below
            // therefore reach an already-set signalBus, even though they only read it later.
            this.dataWorkflow = dataWorkflow;
            this.sampleDataWorkflow = sampleDataWorkflow;
            this.dataStatisticsWorkflow = dataStatisticsWorkflow;
            this.dataflowBlockFactory = dataflowBlockFactory;
            this.compositeDataWorkflow = compositeDataWorkflow;
            this.compositeSampleDataWorkflow = compositeSampleDataWorkflow;
            this.compositeBatchDataWorkflow = compositeBatchDataWorkflow;
            this.compositeBatchSampleDataWorkflow = compositeBatchSampleDataWorkflow;
            this.eosStatisticsWorkflow = eosStatisticsWorkflow;
            this.sessionService = sessionService;
            this.logger = logger;
            this.signalBus = signalBus;
            this.batchDataStatisticsWorkflow = batchDataStatisticsWorkflow;

            // Each error action wraps the AggregateException in a signal type named for its
            // pipeline. This lets listeners on the bus tell which pipeline faulted; the stage is
            // not part of the signal. There are nine actions, one for each Create method.
            dataErrorAction = exception => this.signalBus.Send(new GetDataWorkflowFaulted(exception));
            sampleDataErrorAction = exception => this.signalBus.Send(new GetSampleDataWorkflowFaulted(exception));
            compositeDataErrorAction = exception => this.signalBus.Send(new GetCompositeDataWorkflowFaulted(exception));
            compositeSampleDataErrorAction =
                exception => this.signalBus.Send(new GetCompositeSampleDataWorkflowFaulted(exception));
            compositeBatchDataErrorAction =
                exception => this.signalBus.Send(new GetCompositeBatchDataWorkflowFaulted(exception));
            compositeBatchSampleDataErrorAction =
                exception => this.signalBus.Send(new GetCompositeBatchSampleDataWorkflowFaulted(exception));
            // The field name statisticsErrorAction pairs with GetDataStatisticsWorkflowFaulted,
            // and it is used by CreateDataStatisticsWorkflow.
            statisticsErrorAction = exception => this.signalBus.Send(new GetDataStatisticsWorkflowFaulted(exception));
            batchStatisticsErrorAction =
                exception => this.signalBus.Send(new GetBatchDataStatisticsWorkflowFaulted(exception));
            eosStatisticsErrorAction = exception => this.signalBus.Send(new GetEosStatisticsWorkflowFaulted(exception));
        }

        /// <summary>
        /// Pipeline for batch statistics requests. Each request goes through StartMetric, then
        /// RetrieveData, which turns it into a result; the result then goes through UpdateParameter
        /// and StopMetric. The caller only ever sees the input side.
        /// </summary>
        public ILongRunningWorkflow<IBatchDataStatisticsRequest> CreateBatchDataStatisticsWorkflow()
        {
            // One options object is shared by all four stages of this pipeline. On a machine with
            // 8 logical processors, each stage can process up to 8 messages at once, giving at
            // most 32 concurrent step calls across the pipeline.
            var executionBlockOptions = CreateExecutionBlockOptions();

            // The buffer is the only block handed back to the caller. Requests posted to it wait
            // there until the first stage accepts them.
            var inputBlock = dataflowBlockFactory.CreateBuffer<IBatchDataStatisticsRequest>();

            // StopMetric's delegate returns nothing, and the stop block is linked here. Anything
            // the stop block offers downstream is accepted and thrown away, so nothing stays in
            // its output queue. Finished results therefore cannot be read back from the returned
            // workflow.
            var outputBlock = DataflowBlock.NullTarget<IBatchDataStatisticsResult>();

            // StartMetric takes and returns the request type, so it can pass the request on as is
            // or hand a different request instance to the next stage.
            var startMetricBlock = dataflowBlockFactory.CreateTransform<IBatchDataStatisticsRequest,
                IBatchDataStatisticsRequest>(
                (IBatchDataStatisticsRequest request) => { return batchDataStatisticsWorkflow.StartMetric(request); },
                executionBlockOptions);
            // RetrieveData is the only stage whose input and output types differ. Everything after
            // it works on IBatchDataStatisticsResult, not on the request.
            var retrieveDataBlock = dataflowBlockFactory.CreateTransform<IBatchDataStatisticsRequest,
                IBatchDataStatisticsResult>(
                (IBatchDataStatisticsRequest request) => { return batchDataStatisticsWorkflow.RetrieveData(request); },
                executionBlockOptions);
            // UpdateParameter maps a result to a result of the same type. Whatever it returns is
            // what StopMetric receives.
            var updateParameterDataBlock = dataflowBlockFactory.CreateTransform<IBatchDataStatisticsResult,
                IBatchDataStatisticsResult>(
                (IBatchDataStatisticsResult result) => { return batchDataStatisticsWorkflow.UpdateParameter(result); },
                executionBlockOptions);
            // Last stage. It is built from a delegate with no return value, and its output type is
            // the same result type that the null target below accepts.
            var stopMetricBlock = dataflowBlockFactory.CreateTransform<IBatchDataStatisticsResult>(
                (IBatchDataStatisticsResult result) => { batchDataStatisticsWorkflow.StopMetric(result); },
                executionBlockOptions);

            // With PropagateCompletion, completing the input buffer completes each linked block
            // once it has drained. A fault in one block is passed on to every block linked after
            // it, but not to the blocks before it.
            var dataflowLinkOptions = new DataflowLinkOptions {PropagateCompletion = true};
            // The links must form one straight chain in this order. If any link were dropped,
            // messages would pile up in the block before the gap, and completion would stop there.
            inputBlock.LinkTo(startMetricBlock, dataflowLinkOptions);
            startMetricBlock.LinkTo(retrieveDataBlock, dataflowLinkOptions);
            // Every stage gets a distinct label but the same batchStatisticsErrorAction. Whichever
            // stage is reported, the signal sent is GetBatchDataStatisticsWorkflowFaulted, and
            // only the label and logger entry tell the stages apart.
            startMetricBlock.AddExceptionLogging("Start Metric", batchStatisticsErrorAction, logger);
            retrieveDataBlock.LinkTo(updateParameterDataBlock, dataflowLinkOptions);
            retrieveDataBlock.AddExceptionLogging("Retrieve Data", batchStatisticsErrorAction, logger);
            updateParameterDataBlock.LinkTo(stopMetricBlock, dataflowLinkOptions);
            updateParameterDataBlock.AddExceptionLogging("Update Parameter Data", batchStatisticsErrorAction, logger);
            stopMetricBlock.LinkTo(outputBlock, dataflowLinkOptions);
            // The null target itself is not passed to AddExceptionLogging; the stop block is the
            // last one given a label and error action.
            stopMetricBlock.AddExceptionLogging("Stop Metric", batchStatisticsErrorAction, logger);

            // Only the input buffer is wrapped. The other blocks stay alive through the links, and
            // the returned object is the caller's only handle for posting requests and completing
            // the chain.
            return new LongRunningDataflowWorkflow<IBatchDataStatisticsRequest>(inputBlock);
        }

        /// <summary>
        /// Same four-stage chain as the batch statistics pipeline, built over
        /// ICompositeBatchDataRequest and ICompositeBatchDataResult. Every stage reports through
        /// compositeBatchDataErrorAction.
        /// </summary>
        public ILongRunningWorkflow<ICompositeBatchDataRequest> CreateCompositeBatchDataWorkflow()
        {
            // A new options instance is made for every pipeline, so changing one pipeline's
            // settings here would not affect blocks built by another call.
            var executionBlockOptions = CreateExecutionBlockOptions();

            var inputBlock = dataflowBlockFactory.CreateBuffer<ICompositeBatchDataRequest>();

            // Same reason as in the batch statistics pipeline: the stop block's output is drained
            // into a discarding target, so completion can reach the end of the chain.
            var outputBlock = DataflowBlock.NullTarget<ICompositeBatchDataResult>();

            var startMetricBlock = dataflowBlockFactory.CreateTransform<ICompositeBatchDataRequest,
                ICompositeBatchDataRequest>(
                (ICompositeBatchDataRequest request) => { return compositeBatchDataWorkflow.StartMetric(request); },
                executionBlockOptions);
            // The request-to-result change happens here. UpdateParameter and StopMetric both work
            // on ICompositeBatchDataResult.
            var retrieveDataBlock = dataflowBlockFactory.CreateTransform<ICompositeBatchDataRequest,
                ICompositeBatchDataResult>(
                (ICompositeBatchDataRequest request) => { return compositeBatchDataWorkflow.RetrieveData(request); },
                executionBlockOptions);
            var updateParameterDataBlock = dataflowBlockFactory.CreateTransform<ICompositeBatchDataResult,
                ICompositeBatchDataResult>(
                (ICompositeBatchDataResult result) =>
                { return compositeBatchDataWorkflow.UpdateParameter(result); },
                executionBlockOptions);
            var stopMetricBlock = dataflowBlockFactory.CreateTransform<ICompositeBatchDataResult>(
                (ICompositeBatchDataResult result) =>
                    { compositeBatchDataWorkflow.StopMetric(result); }, executionBlockOptions);

            // The link options make completing the buffer the way to shut the pipeline down.
            // Without PropagateCompletion, the stages after the buffer would never complete.
            var dataflowLinkOptions = new DataflowLinkOptions {PropagateCompletion = true};
            inputBlock.LinkTo(startMetricBlock, dataflowLinkOptions);
            startMetricBlock.LinkTo(retrieveDataBlock, dataflowLinkOptions);
            // Labels are the same four strings in every pipeline. The error action is what tells
            // pipelines apart in the signals that are sent.
            startMetricBlock.AddExceptionLogging("Start Metric", compositeBatchDataErrorAction, logger);
            retrieveDataBlock.LinkTo(updateParameterDataBlock, dataflowLinkOptions);
            retrieveDataBlock.AddExceptionLogging("Retrieve Data", compositeBatchDataErrorAction, logger);
            updateParameterDataBlock.LinkTo(stopMetricBlock, dataflowLinkOptions);
            updateParameterDataBlock.AddExceptionLogging("Update Parameter Data", compositeBatchDataErrorAction, logger);
            stopMetricBlock.LinkTo(outputBlock, dataflowLinkOptions);
            stopMetricBlock.AddExceptionLogging("Stop Metric", compositeBatchDataErrorAction, logger);

            return new LongRunningDataflowWorkflow<ICompositeBatchDataRequest>(inputBlock);
        }

        /// <summary>
        /// Chain for composite batch sample requests, built the same way. Its error action sends
        /// GetCompositeBatchSampleDataWorkflowFaulted for a fault in any stage.
        /// </summary>
        public ILongRunningWorkflow<ICompositeBatchSampleDataRequest> CreateCompositeBatchSampleDataWorkflow()
        {
            // Because EnsureOrdered is false, a request that StartMetric finishes early can move
            // on to RetrieveData before requests posted ahead of it. StopMetric calls can
            // therefore happen in a different order from the one in which requests were posted.
            var executionBlockOptions = CreateExecutionBlockOptions();

            var inputBlock = dataflowBlockFactory.CreateBuffer<ICompositeBatchSampleDataRequest>();

            var outputBlock = DataflowBlock.NullTarget<ICompositeBatchSampleDataResult>();

            var startMetricBlock = dataflowBlockFactory.CreateTransform<ICompositeBatchSampleDataRequest,
                ICompositeBatchSampleDataRequest>(
                (ICompositeBatchSampleDataRequest request) =>
                { return compositeBatchSampleDataWorkflow.StartMetric(request); }, executionBlockOptions);
            // RetrieveData here takes only the request; of all the pipelines, only the composite
            // data one also passes the session service.
            var retrieveDataBlock = dataflowBlockFactory.CreateTransform<ICompositeBatchSampleDataRequest,
                ICompositeBatchSampleDataResult>(
                (ICompositeBatchSampleDataRequest request) =>
                { return compositeBatchSampleDataWorkflow.RetrieveData(request); }, executionBlockOptions);
            var updateParameterDataBlock = dataflowBlockFactory.CreateTransform<ICompositeBatchSampleDataResult,
                ICompositeBatchSampleDataResult>(
                (ICompositeBatchSampleDataResult result) =>
                { return compositeBatchSampleDataWorkflow.UpdateParameter(result); },
                executionBlockOptions);
            var stopMetricBlock = dataflowBlockFactory.CreateTransform<ICompositeBatchSampleDataResult>(
                (ICompositeBatchSampleDataResult result) =>
                    { compositeBatchSampleDataWorkflow.StopMetric(result); }, executionBlockOptions);

            // Completion flows from the buffer down to the null target, one block at a time, after
            // each block has emptied.
            var dataflowLinkOptions = new DataflowLinkOptions {PropagateCompletion = true};
            inputBlock.LinkTo(startMetricBlock, dataflowLinkOptions);
            startMetricBlock.LinkTo(retrieveDataBlock, dataflowLinkOptions);
            startMetricBlock.AddExceptionLogging("Start Metric", compositeBatchSampleDataErrorAction, logger);
            retrieveDataBlock.LinkTo(updateParameterDataBlock, dataflowLinkOptions);
            retrieveDataBlock.AddExceptionLogging("Retrieve Data", compositeBatchSampleDataErrorAction, logger);
            updateParameterDataBlock.LinkTo(stopMetricBlock, dataflowLinkOptions);
            updateParameterDataBlock.AddExceptionLogging("Update Parameter Data", compositeBatchSampleDataErrorAction, logger);
            stopMetricBlock.LinkTo(outputBlock, dataflowLinkOptions);
            stopMetricBlock.AddExceptionLogging("Stop Metric", compositeBatchSampleDataErrorAction, logger);

            // A caller that wants several independent composite batch sample pipelines calls this
            // method again; each call builds separate blocks.
            return new LongRunningDataflowWorkflow<ICompositeBatchSampleDataRequest>(inputBlock);
        }

        /// <summary>
        /// Unlike the interface-typed pipelines, this one is typed on the concrete
        /// CompositeDataRequest class. Requests must be of that class, not just of some
        /// ICompositeDataRequest-like interface.
        /// </summary>
        public ILongRunningWorkflow<CompositeDataRequest> CreateCompositeDataWorkflow()
        {
            // Same parallel, unordered options as every other pipeline.
            var executionBlockOptions = CreateExecutionBlockOptions();

            var inputBlock = dataflowBlockFactory.CreateBuffer<CompositeDataRequest>();

            var outputBlock = DataflowBlock.NullTarget<ICompositeDataResult>();

            // StartMetric returns a CompositeDataRequest, which is what the next stage expects.
            var startMetricBlock = dataflowBlockFactory.CreateTransform<CompositeDataRequest, CompositeDataRequest>(
                (CompositeDataRequest request) => { return compositeDataWorkflow.StartMetric(request); },
                executionBlockOptions);
            // This is the only RetrieveData call that receives sessionService. The composite data
            // step provider therefore depends on the session service being usable from up to
            // Environment.ProcessorCount concurrent calls.
            var retrieveDataBlock =
                dataflowBlockFactory.CreateTransform<CompositeDataRequest, ICompositeDataResult>(
                    (CompositeDataRequest request) =>
                    { return compositeDataWorkflow.RetrieveData(request, sessionService); },
                    executionBlockOptions);
            // From here on, messages are ICompositeDataResult. The lambda parameter is named
            // results, but it is one message per call.
            var updateParameterDataBlock =
                dataflowBlockFactory.CreateTransform<ICompositeDataResult, ICompositeDataResult>(
                    (ICompositeDataResult results) => { return compositeDataWorkflow.UpdateParameter(results); },
                    executionBlockOptions);
            var stopMetricBlock = dataflowBlockFactory.CreateTransform<ICompositeDataResult>(
                (ICompositeDataResult results) => { compositeDataWorkflow.StopMetric(results); },
                executionBlockOptions);

            // Link options and link order match the other pipelines, so shutting down and fault
            // flow work the same way.
            var dataflowLinkOptions = new DataflowLinkOptions {PropagateCompletion = true};
            inputBlock.LinkTo(startMetricBlock, dataflowLinkOptions);
            startMetricBlock.LinkTo(retrieveDataBlock, dataflowLinkOptions);
            // Every stage reports through compositeDataErrorAction, which sends
            // GetCompositeDataWorkflowFaulted.
            startMetricBlock.AddExceptionLogging("Start Metric", compositeDataErrorAction, logger);
            retrieveDataBlock.LinkTo(updateParameterDataBlock, dataflowLinkOptions);
            retrieveDataBlock.AddExceptionLogging("Retrieve Data", compositeDataErrorAction, logger);
            updateParameterDataBlock.LinkTo(stopMetricBlock, dataflowLinkOptions);
            updateParameterDataBlock.AddExceptionLogging("Update Parameter Data", compositeDataErrorAction, logger);
            stopMetricBlock.LinkTo(outputBlock, dataflowLinkOptions);
            stopMetricBlock.AddExceptionLogging("Stop Metric", compositeDataErrorAction, logger);

            // The workflow is typed on CompositeDataRequest, matching the buffer above.
            return new LongRunningDataflowWorkflow<CompositeDataRequest>(inputBlock);
        }

        /// <summary>
        /// Composite sample pipeline, also typed on a concrete request class,
        /// CompositeSampleDataRequest. Unlike the composite data pipeline, its RetrieveData takes
        /// no session service.
        /// </summary>
        public ILongRunningWorkflow<CompositeSampleDataRequest> CreateCompositeSampleDataWorkflow()
        {
            var executionBlockOptions = CreateExecutionBlockOptions();

            var inputBlock = dataflowBlockFactory.CreateBuffer<CompositeSampleDataRequest>();

            var outputBlock = DataflowBlock.NullTarget<ICompositeSampleDataResult>();

            var startMetricBlock =
                dataflowBlockFactory.CreateTransform<CompositeSampleDataRequest, CompositeSampleDataRequest>(
                    (CompositeSampleDataRequest request) =>
                    { return compositeSampleDataWorkflow.StartMetric(request); },
                    executionBlockOptions);
            // This stage turns a CompositeSampleDataRequest into an ICompositeSampleDataResult.
            var retrieveDataBlock =
                dataflowBlockFactory.CreateTransform<CompositeSampleDataRequest, ICompositeSampleDataResult>(
                    (CompositeSampleDataRequest request) =>
                    { return compositeSampleDataWorkflow.RetrieveData(request); },
                    executionBlockOptions);
            var updateParameterDataBlock =
                dataflowBlockFactory.CreateTransform<ICompositeSampleDataResult, ICompositeSampleDataResult>(
                    (ICompositeSampleDataResult results) =>
                    { return compositeSampleDataWorkflow.UpdateParameter(results); },
                    executionBlockOptions);
            var stopMetricBlock = dataflowBlockFactory.CreateTransform<ICompositeSampleDataResult>(
                (ICompositeSampleDataResult results) => { compositeSampleDataWorkflow.StopMetric(results); },
                executionBlockOptions);

            // After completion is requested, each stage finishes only once it has processed
            // everything already queued in it.
            var dataflowLinkOptions = new DataflowLinkOptions {PropagateCompletion = true};
            inputBlock.LinkTo(startMetricBlock, dataflowLinkOptions);
            startMetricBlock.LinkTo(retrieveDataBlock, dataflowLinkOptions);
            // Every stage uses compositeSampleDataErrorAction, which sends
            // GetCompositeSampleDataWorkflowFaulted.
            startMetricBlock.AddExceptionLogging("Start Metric", compositeSampleDataErrorAction, logger);
            retrieveDataBlock.LinkTo(updateParameterDataBlock, dataflowLinkOptions);
            retrieveDataBlock.AddExceptionLogging("Retrieve Data", compositeSampleDataErrorAction, logger);
            updateParameterDataBlock.LinkTo(stopMetricBlock, dataflowLinkOptions);
            updateParameterDataBlock.AddExceptionLogging("Update Parameter Data", compositeSampleDataErrorAction, logger);
            stopMetricBlock.LinkTo(outputBlock, dataflowLinkOptions);
            stopMetricBlock.AddExceptionLogging("Stop Metric", compositeSampleDataErrorAction, logger);

            return new LongRunningDataflowWorkflow<CompositeSampleDataRequest>(inputBlock);
        }

        /// <summary>
        /// Statistics pipeline for single IDataStatisticsRequest messages. Its faults go through
        /// statisticsErrorAction, which sends GetDataStatisticsWorkflowFaulted.
        /// </summary>
        public ILongRunningWorkflow<IDataStatisticsRequest> CreateDataStatisticsWorkflow()
        {
            var executionBlockOptions = CreateExecutionBlockOptions();

            var inputBlock = dataflowBlockFactory.CreateBuffer<IDataStatisticsRequest>();

            var outputBlock = DataflowBlock.NullTarget<IDataStatisticsResult>();

            var startMetricBlock = dataflowBlockFactory.CreateTransform<IDataStatisticsRequest, IDataStatisticsRequest>(
                (IDataStatisticsRequest request) => { return dataStatisticsWorkflow.StartMetric(request); },
                executionBlockOptions);
            // RetrieveData produces the IDataStatisticsResult that the later stages work on.
            var retrieveDataBlock = dataflowBlockFactory.CreateTransform<IDataStatisticsRequest, IDataStatisticsResult>(
                (IDataStatisticsRequest request) => { return dataStatisticsWorkflow.RetrieveData(request); },
                executionBlockOptions);
            var updateParameterDataBlock =
                dataflowBlockFactory.CreateTransform<IDataStatisticsResult, IDataStatisticsResult>(
                    (IDataStatisticsResult result) => { return dataStatisticsWorkflow.UpdateParameter(result); },
                    executionBlockOptions);
            var stopMetricBlock = dataflowBlockFactory.CreateTransform<IDataStatisticsResult>(
                (IDataStatisticsResult result) => { dataStatisticsWorkflow.StopMetric(result); },
                executionBlockOptions);

            // Same chain and completion behaviour as the other eight pipelines.
            var dataflowLinkOptions = new DataflowLinkOptions {PropagateCompletion = true};
            inputBlock.LinkTo(startMetricBlock, dataflowLinkOptions);
            startMetricBlock.LinkTo(retrieveDataBlock, dataflowLinkOptions);
            startMetricBlock.AddExceptionLogging("Start Metric", statisticsErrorAction, logger);
            retrieveDataBlock.LinkTo(updateParameterDataBlock, dataflowLinkOptions);
            retrieveDataBlock.AddExceptionLogging("Retrieve Data", statisticsErrorAction, logger);
            updateParameterDataBlock.LinkTo(stopMetricBlock, dataflowLinkOptions);
            updateParameterDataBlock.AddExceptionLogging("Update Parameter Data", statisticsErrorAction, logger);
            stopMetricBlock.LinkTo(outputBlock, dataflowLinkOptions);
            stopMetricBlock.AddExceptionLogging("Stop Metric", statisticsErrorAction, logger);

            return new LongRunningDataflowWorkflow<IDataStatisticsRequest>(inputBlock);
        }

        /// <summary>
        /// Pipeline for plain IDataRequest messages, using dataWorkflow as its step provider and
        /// dataErrorAction for faults.
        /// </summary>
        public ILongRunningWorkflow<IDataRequest> CreateDataWorkflow()
        {
            var executionBlockOptions = CreateExecutionBlockOptions();

            var inputBlock = dataflowBlockFactory.CreateBuffer<IDataRequest>();

            // Data results that reach the end of this chain are discarded here once StopMetric has
            // run.
            var outputBlock = DataflowBlock.NullTarget<IDataResult>();

            var startMetricBlock = dataflowBlockFactory.CreateTransform<IDataRequest, IDataRequest>(
                (IDataRequest request) => { return dataWorkflow.StartMetric(request); },
                executionBlockOptions);
            // RetrieveData takes only the request; any session or context it needs must come from
            // the request or the step provider.
            var retrieveDataBlock = dataflowBlockFactory.CreateTransform<IDataRequest, IDataResult>(
                (IDataRequest request) => { return dataWorkflow.RetrieveData(request); }, executionBlockOptions);
            var updateParameterDataBlock = dataflowBlockFactory.CreateTransform<IDataResult, IDataResult>(
                (IDataResult result) => { return dataWorkflow.UpdateParameter(result); },
                executionBlockOptions);
            var stopMetricBlock =
                dataflowBlockFactory.CreateTransform<IDataResult>(
                    (IDataResult result) => { dataWorkflow.StopMetric(result); }, executionBlockOptions);

            // Completing the input of the returned workflow is what lets this chain finish.
            var dataflowLinkOptions = new DataflowLinkOptions {PropagateCompletion = true};
            inputBlock.LinkTo(startMetricBlock, dataflowLinkOptions);
            startMetricBlock.LinkTo(retrieveDataBlock, dataflowLinkOptions);
            startMetricBlock.AddExceptionLogging("Start Metric", dataErrorAction, logger);
            retrieveDataBlock.LinkTo(updateParameterDataBlock, dataflowLinkOptions);
            retrieveDataBlock.AddExceptionLogging("Retrieve Data", dataErrorAction, logger);
            updateParameterDataBlock.LinkTo(stopMetricBlock, dataflowLinkOptions);
            updateParameterDataBlock.AddExceptionLogging("Update Parameter Data", dataErrorAction, logger);
            stopMetricBlock.LinkTo(outputBlock, dataflowLinkOptions);
            stopMetricBlock.AddExceptionLogging("Stop Metric", dataErrorAction, logger);

            return new LongRunningDataflowWorkflow<IDataRequest>(inputBlock);
        }

        /// <summary>
        /// Pipeline for IBatchEosStatisticsRequest messages. Its step provider is the
        /// eosStatisticsWorkflow field, and faults send GetEosStatisticsWorkflowFaulted.
        /// </summary>
        public ILongRunningWorkflow<IBatchEosStatisticsRequest> CreateEosStatisticsWorkflow()
        {
            var executionBlockOptions = CreateExecutionBlockOptions();

            var inputBlock = dataflowBlockFactory.CreateBuffer<IBatchEosStatisticsRequest>();

            var outputBlock = DataflowBlock.NullTarget<IBatchEosStatisticsResult>();

            var startMetricBlock = dataflowBlockFactory.CreateTransform<IBatchEosStatisticsRequest,
                IBatchEosStatisticsRequest>(
                (IBatchEosStatisticsRequest request) => { return eosStatisticsWorkflow.StartMetric(request); },
                executionBlockOptions);
            // This stage turns each EOS statistics request into an IBatchEosStatisticsResult.
            var retrieveDataBlock = dataflowBlockFactory.CreateTransform<IBatchEosStatisticsRequest,
                IBatchEosStatisticsResult>(
                (IBatchEosStatisticsRequest request) => { return eosStatisticsWorkflow.RetrieveData(request); },
                executionBlockOptions);
            var updateParameterDataBlock = dataflowBlockFactory.CreateTransform<IBatchEosStatisticsResult,
                IBatchEosStatisticsResult>(
                (IBatchEosStatisticsResult result) => { return eosStatisticsWorkflow.UpdateParameter(result); },
                executionBlockOptions);
            var stopMetricBlock = dataflowBlockFactory.CreateTransform<IBatchEosStatisticsResult>(
                (IBatchEosStatisticsResult result) => { eosStatisticsWorkflow.StopMetric(result); },
                executionBlockOptions);

            // The EOS pipeline is linked the same way as the others, so a fault in RetrieveData
            // also faults UpdateParameter, StopMetric and the null target.
            var dataflowLinkOptions = new DataflowLinkOptions {PropagateCompletion = true};
            inputBlock.LinkTo(startMetricBlock, dataflowLinkOptions);
            startMetricBlock.LinkTo(retrieveDataBlock, dataflowLinkOptions);
            startMetricBlock.AddExceptionLogging("Start Metric", eosStatisticsErrorAction, logger);
            retrieveDataBlock.LinkTo(updateParameterDataBlock, dataflowLinkOptions);
            retrieveDataBlock.AddExceptionLogging("Retrieve Data", eosStatisticsErrorAction, logger);
            updateParameterDataBlock.LinkTo(stopMetricBlock, dataflowLinkOptions);
            updateParameterDataBlock.AddExceptionLogging("Update Parameter Data", eosStatisticsErrorAction, logger);
            stopMetricBlock.LinkTo(outputBlock, dataflowLinkOptions);
            stopMetricBlock.AddExceptionLogging("Stop Metric", eosStatisticsErrorAction, logger);

            return new LongRunningDataflowWorkflow<IBatchEosStatisticsRequest>(inputBlock);
        }

        /// <summary>
        /// Pipeline for ISampleDataRequest messages, using sampleDataWorkflow as its step provider
        /// and sampleDataErrorAction for faults.
        /// </summary>
        public ILongRunningWorkflow<ISampleDataRequest> CreateSampleDataWorkflow()
        {
            var executionBlockOptions = CreateExecutionBlockOptions();

            var inputBlock = dataflowBlockFactory.CreateBuffer<ISampleDataRequest>();

            var outputBlock = DataflowBlock.NullTarget<ISampleDataResult>();

            var startMetricBlock =
                dataflowBlockFactory.CreateTransform<ISampleDataRequest, ISampleDataRequest>(
                    (ISampleDataRequest request) => { return sampleDataWorkflow.StartMetric(request); },
                    executionBlockOptions);
            // The sample request becomes an ISampleDataResult here.
            var retrieveDataBlock = dataflowBlockFactory.CreateTransform<ISampleDataRequest, ISampleDataResult>(
                (ISampleDataRequest request) => { return sampleDataWorkflow.RetrieveData(request); },
                executionBlockOptions);
            var updateParameterDataBlock =
                dataflowBlockFactory.CreateTransform<ISampleDataResult, ISampleDataResult>(
                    (ISampleDataResult result) => { return sampleDataWorkflow.UpdateParameter(result); },
                    executionBlockOptions);
            var stopMetricBlock =
                dataflowBlockFactory.CreateTransform<ISampleDataResult>(
                    (ISampleDataResult result) => { sampleDataWorkflow.StopMetric(result); }, executionBlockOptions);

            // Completion and faults flow down the chain as in the other pipelines.
            var dataflowLinkOptions = new DataflowLinkOptions {PropagateCompletion = true};
            inputBlock.LinkTo(startMetricBlock, dataflowLinkOptions);
            startMetricBlock.LinkTo(retrieveDataBlock, dataflowLinkOptions);
            startMetricBlock.AddExceptionLogging("Start Metric", sampleDataErrorAction, logger);
            retrieveDataBlock.LinkTo(updateParameterDataBlock, dataflowLinkOptions);
            retrieveDataBlock.AddExceptionLogging("Retrieve Data", sampleDataErrorAction, logger);
            updateParameterDataBlock.LinkTo(stopMetricBlock, dataflowLinkOptions);
            updateParameterDataBlock.AddExceptionLogging("Update Parameter Data", sampleDataErrorAction, logger);
            stopMetricBlock.LinkTo(outputBlock, dataflowLinkOptions);
            stopMetricBlock.AddExceptionLogging("Stop Metric", sampleDataErrorAction, logger);

            // As with every Create method, only the input buffer is exposed, and results are not
            // returned to the caller.
            return new LongRunningDataflowWorkflow<ISampleDataRequest>(inputBlock);
        }

        /// <summary>
        /// Every stage of every pipeline uses these settings. MaxDegreeOfParallelism equal to
        /// Environment.ProcessorCount lets up to that many messages run at once in one stage; on a
        /// 4-processor machine, that is up to 4 concurrent StartMetric calls. EnsureOrdered set to
        /// false lets a finished message move to the next stage without waiting for earlier, slower
        /// ones, so step providers must not rely on arrival order.
        /// </summary>
        private static ExecutionDataflowBlockOptions CreateExecutionBlockOptions()
        {
            return new ExecutionDataflowBlockOptions
            {
                MaxDegreeOfParallelism = Environment.ProcessorCount,
                EnsureOrdered = false
            };
        }
    }
}
