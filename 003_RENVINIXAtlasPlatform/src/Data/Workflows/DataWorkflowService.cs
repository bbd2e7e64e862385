/*
 * Hands out one long-running workflow for each kind of data request. Each one is built by the
 * injected factory on first access and cached in a field. That first read also subscribes a
 * handler on the signal bus for the workflow's faulted signal. When the signal arrives, the
 * handler asks the factory for a fresh workflow and overwrites the cached field, so later getter
 * reads return the replacement. Nine workflows are handled this way, and each getter uses only its
 * own field, factory method and signal type. Callers that kept a reference to a faulted workflow
 * keep the old instance; only new getter reads see the replacement.
 */
using RENVINIX.Atlas.Api.Core;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Data;
using RENVINIX.Atlas.Api.Data.Parameters;
using RENVINIX.Atlas.Api.Data.Request;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Data.Workflows;
using RENVINIX.Atlas.Api.Model;
using RENVINIX.Atlas.Platform.Data.Signals;
using RENVINIX.Atlas.Platform.Interfaces.Data.Request;
using RENVINIX.Atlas.Platform.Interfaces.Data.Workflows;
using SELNEVO.Core;
using CompositeDataRequest = RENVINIX.Atlas.Platform.Data.Request.CompositeDataRequest;
using CompositeSampleDataRequest = RENVINIX.Atlas.Platform.Data.Request.CompositeSampleDataRequest;

namespace RENVINIX.Atlas.Platform.Data.Workflows
{
    /// <summary>
    /// Nothing is built or subscribed when the service is constructed; all creation waits until a
    /// getter is read.
    /// </summary>
    internal class DataWorkflowService : IDataWorkflowService
    {
        /// <summary>
        /// Source of every workflow instance, used both for the first build in a getter and for
        /// each rebuild in a fault handler.
        /// </summary>
        private readonly IDataWorkflowFactory dataWorkflowFactory;
        /// <summary>
        /// Used only to subscribe the fault handlers, and only from inside each getter's null
        /// check.
        /// </summary>
        private readonly ISignalBus signalBus;

        /// <summary>
        /// The two composite fields are typed with the platform's own request classes, aliased in
        /// the usings, rather than the API interfaces the other seven fields use.
        /// </summary>
        private ILongRunningWorkflow<CompositeDataRequest> compositeDataWorkflow;
        private ILongRunningWorkflow<CompositeSampleDataRequest> compositeSampleDataWorkflow;
        private ILongRunningWorkflow<IBatchDataStatisticsRequest> defaultBatchDataStatisticsWorkflow;
        private ILongRunningWorkflow<ICompositeBatchDataRequest> defaultCompositeBatchDataWorkflow;
        private ILongRunningWorkflow<ICompositeBatchSampleDataRequest> defaultCompositeBatchSampleDataWorkflow;
        private ILongRunningWorkflow<IDataStatisticsRequest> defaultDataStatisticsWorkflow;
        private ILongRunningWorkflow<IDataRequest> defaultDataWorkflow;
        private ILongRunningWorkflow<IBatchEosStatisticsRequest> defaultEosStatisticsDataWorkflow;
        private ILongRunningWorkflow<ISampleDataRequest> defaultSampleDataWorkflow;

        public DataWorkflowService(IDataWorkflowFactory dataWorkflowFactory, ISignalBus signalBus)
        {
            this.dataWorkflowFactory = dataWorkflowFactory;
            this.signalBus = signalBus;
        }

        public ILongRunningWorkflow<IBatchDataStatisticsRequest> GetBatchDataStatisticsWorkflow
        {
            get
            {
                // Null means the workflow has not been built yet. Example: the first read builds
                // it and subscribes. A second read returns the same instance. After a
                // GetBatchDataStatisticsWorkflowFaulted signal, the handler has stored a new
                // instance, so a third read returns that one without subscribing again, because
                // the field is no longer null.
                if (defaultBatchDataStatisticsWorkflow == null)
                {
                    defaultBatchDataStatisticsWorkflow = dataWorkflowFactory.CreateBatchDataStatisticsWorkflow();

                    // The subscription sits inside the null check, so repeated reads do not add
                    // more handlers for the same signal.
                    signalBus.Subscribe<GetBatchDataStatisticsWorkflowFaulted>(
                        HandleGetBatchDataStatisticsWorkflowFaulted);
                }

                return defaultBatchDataStatisticsWorkflow;
            }
        }

        /// <summary>
        /// Same build-on-first-read pattern, backed by defaultCompositeBatchDataWorkflow and
        /// rebuilt by HandleGetCompositeBatchDataWorkflowFaulted.
        /// </summary>
        public ILongRunningWorkflow<ICompositeBatchDataRequest> GetCompositeBatchDataWorkflow
        {
            get
            {
                if (defaultCompositeBatchDataWorkflow == null)
                {
                    defaultCompositeBatchDataWorkflow = dataWorkflowFactory.CreateCompositeBatchDataWorkflow();
                    signalBus.Subscribe<GetCompositeBatchDataWorkflowFaulted>(
                        HandleGetCompositeBatchDataWorkflowFaulted);
                }

                return defaultCompositeBatchDataWorkflow;
            }
        }

        public ILongRunningWorkflow<ICompositeBatchSampleDataRequest> GetCompositeBatchSampleDataWorkflow
        {
            get
            {
                if (defaultCompositeBatchSampleDataWorkflow == null)
                {
                    defaultCompositeBatchSampleDataWorkflow = dataWorkflowFactory.CreateCompositeBatchSampleDataWorkflow();

                    signalBus.Subscribe<GetCompositeBatchSampleDataWorkflowFaulted>(
                        HandleGetCompositeBatchSampleDataWorkflowFaulted);
                }

                return defaultCompositeBatchSampleDataWorkflow;
            }
        }

        /// <summary>
        /// Backed by compositeDataWorkflow, which has no default prefix, and rebuilt by
        /// HandleGetCompositeDataWorkflowFaulted.
        /// </summary>
        public ILongRunningWorkflow<CompositeDataRequest> GetCompositeDataWorkflow
        {
            get
            {
                if (compositeDataWorkflow == null)
                {
                    compositeDataWorkflow = dataWorkflowFactory.CreateCompositeDataWorkflow();

                    signalBus.Subscribe<GetCompositeDataWorkflowFaulted>(HandleGetCompositeDataWorkflowFaulted);
                }

                return compositeDataWorkflow;
            }
        }

        public ILongRunningWorkflow<CompositeSampleDataRequest> GetCompositeSampleDataWorkflow
        {
            get
            {
                if (compositeSampleDataWorkflow == null)
                {
                    compositeSampleDataWorkflow = dataWorkflowFactory.CreateCompositeSampleDataWorkflow();

                    signalBus.Subscribe<GetCompositeSampleDataWorkflowFaulted>(HandleGetCompositeSampleDataWorkflowFaulted);
                }

                return compositeSampleDataWorkflow;
            }
        }

        public ILongRunningWorkflow<IDataStatisticsRequest> GetDataStatisticsWorkflow
        {
            get
            {
                if (defaultDataStatisticsWorkflow == null)
                {
                    defaultDataStatisticsWorkflow = dataWorkflowFactory.CreateDataStatisticsWorkflow();

                    signalBus.Subscribe<GetDataStatisticsWorkflowFaulted>(HandleGetDataStatisticsWorkflowFaulted);
                }

                return defaultDataStatisticsWorkflow;
            }
        }

        /// <summary>
        /// Backed by defaultDataWorkflow and rebuilt by HandleGetDataWorkflowFaulted whenever a
        /// GetDataWorkflowFaulted signal arrives.
        /// </summary>
        public ILongRunningWorkflow<IDataRequest> GetDataWorkflow
        {
            get
            {
                if (defaultDataWorkflow == null)
                {
                    defaultDataWorkflow = dataWorkflowFactory.CreateDataWorkflow();

                    signalBus.Subscribe<GetDataWorkflowFaulted>(HandleGetDataWorkflowFaulted);
                }

                return defaultDataWorkflow;
            }
        }

        /// <summary>
        /// Backed by defaultEosStatisticsDataWorkflow, whose name differs from the getter's, and
        /// rebuilt by HandleGetEosStatisticWorkflowFaulted.
        /// </summary>
        public ILongRunningWorkflow<IBatchEosStatisticsRequest> GetEosStatisticsWorkflow
        {
            get
            {
                if (defaultEosStatisticsDataWorkflow == null)
                {
                    defaultEosStatisticsDataWorkflow = dataWorkflowFactory.CreateEosStatisticsWorkflow();

                    signalBus.Subscribe<GetEosStatisticsWorkflowFaulted>(HandleGetEosStatisticWorkflowFaulted);
                }

                return defaultEosStatisticsDataWorkflow;
            }
        }

        public ILongRunningWorkflow<ISampleDataRequest> GetSampleDataWorkflow
        {
            get
            {
                if (defaultSampleDataWorkflow == null)
                {
                    defaultSampleDataWorkflow = dataWorkflowFactory.CreateSampleDataWorkflow();

                    signalBus.Subscribe<GetSampleDataWorkflowFaulted>(HandleGetSampleDataWorkflowFaulted);
                }

                return defaultSampleDataWorkflow;
            }
        }

        /// <summary>
        /// Runs when the bus delivers the faulted signal; the signal's contents are not read. The
        /// field is replaced rather than the old workflow being repaired, so the next getter read
        /// hands out a new instance. The old instance stays with whoever still holds it.
        /// </summary>
        private void HandleGetBatchDataStatisticsWorkflowFaulted(
            GetBatchDataStatisticsWorkflowFaulted getBatchDataStatisticsWorkflowFaulted)
        {
            defaultBatchDataStatisticsWorkflow = dataWorkflowFactory.CreateBatchDataStatisticsWorkflow();
        }

        private void HandleGetCompositeBatchDataWorkflowFaulted(
            GetCompositeBatchDataWorkflowFaulted getCompositeBatchDataWorkflowFaulted)
        {
            defaultCompositeBatchDataWorkflow = dataWorkflowFactory.CreateCompositeBatchDataWorkflow();
        }

        private void HandleGetCompositeBatchSampleDataWorkflowFaulted(
            GetCompositeBatchSampleDataWorkflowFaulted getCompositeBatchSampleDataWorkflowFaulted)
        {
            defaultCompositeBatchSampleDataWorkflow = dataWorkflowFactory.CreateCompositeBatchSampleDataWorkflow();
        }

        /// <summary>
        /// Replaces compositeDataWorkflow only; the other composite workflow has its own signal and
        /// handler.
        /// </summary>
        private void HandleGetCompositeDataWorkflowFaulted(
            GetCompositeDataWorkflowFaulted getCompositeDataWorkflowFaulted)
        {
            compositeDataWorkflow = dataWorkflowFactory.CreateCompositeDataWorkflow();
        }

        private void HandleGetCompositeSampleDataWorkflowFaulted(
            GetCompositeSampleDataWorkflowFaulted getCompositeSampleDataWorkflowFaulted)
        {
            compositeSampleDataWorkflow = dataWorkflowFactory.CreateCompositeSampleDataWorkflow();
        }

        private void HandleGetDataStatisticsWorkflowFaulted(
            GetDataStatisticsWorkflowFaulted getDataStatisticsWorkflowFaulted)
        {
            defaultDataStatisticsWorkflow = dataWorkflowFactory.CreateDataStatisticsWorkflow();
        }

        private void HandleGetDataWorkflowFaulted(
            GetDataWorkflowFaulted getDataWorkflowFaulted)
        {
            defaultDataWorkflow = dataWorkflowFactory.CreateDataWorkflow();
        }

        /// <summary>
        /// Like the other handlers, this one only swaps the cached field, so it has no effect until
        /// the next read of GetSampleDataWorkflow.
        /// </summary>
        private void HandleGetSampleDataWorkflowFaulted(
            GetSampleDataWorkflowFaulted getSampleDataWorkflowFaulted)
        {
            defaultSampleDataWorkflow = dataWorkflowFactory.CreateSampleDataWorkflow();
        }

        /// <summary>
        /// Rebuilds the EOS statistics workflow through the same factory method its getter uses, so
        /// a replacement is built the same way as the first instance.
        /// </summary>
        private void HandleGetEosStatisticWorkflowFaulted(
            GetEosStatisticsWorkflowFaulted getEosStatisticsWorkflowFaulted)
        {
            defaultEosStatisticsDataWorkflow = dataWorkflowFactory.CreateEosStatisticsWorkflow();
        }
    }
}
