using RENVINIX.Atlas.Api.Data.Request;
using RENVINIX.Atlas.Platform.Data.Request;
using RENVINIX.Atlas.Platform.Interfaces.Data;
using RENVINIX.Atlas.Platform.Interfaces.Data.Request;
using RENVINIX.Atlas.Platform.Interfaces.Data.Workflows;

namespace RENVINIX.Atlas.Platform.Data
{
    /// <summary>
    ///     Repository (gateway) providing parameter data based on a given set of input data
    /// </summary>
    internal sealed class ParameterDataRepository : IParameterDataRepository
    {
        /// <summary>
        /// Each Load method forwards the request to the matching workflow and returns at once.
        /// Results travel through the request objects, not return values.
        /// </summary>
        private readonly IDataWorkflowService dataWorkflowService;

        /// <summary>
        ///     Initializes a new instance of the <see cref="ParameterDataRepository" /> class.
        /// </summary>
        /// <param name="dataWorkflowService">Creator of data workflows.</param>
        public ParameterDataRepository(IDataWorkflowService dataWorkflowService) =>
            this.dataWorkflowService = dataWorkflowService;

        /// <summary>
        /// Loads batch data.
        /// </summary>
        /// <param name="request">The request. Contains ADAPs that are asked for data.</param>
        public void LoadBatchDataStatistics(IBatchDataStatisticsRequest request) =>
            dataWorkflowService.GetBatchDataStatisticsWorkflow.ProcessRequest(request);

        /// <summary>
        /// Loads composite batch data through the composite batch workflow.
        /// </summary>
        public void LoadCompositeBatchData(ICompositeBatchDataRequest compositeBatchRequest) =>
            dataWorkflowService.GetCompositeBatchDataWorkflow.ProcessRequest(compositeBatchRequest);

        public void LoadCompositeBatchSampleData(ICompositeBatchSampleDataRequest compositeBatchSampleRequest) =>
            dataWorkflowService.GetCompositeBatchSampleDataWorkflow.ProcessRequest(compositeBatchSampleRequest);

        public void LoadCompositeData(CompositeDataRequest compositeRequest) =>
            dataWorkflowService.GetCompositeDataWorkflow.ProcessRequest(compositeRequest);

        public void LoadCompositeSampleData(CompositeSampleDataRequest request) =>
            dataWorkflowService.GetCompositeSampleDataWorkflow.ProcessRequest(request);

        /// <summary>
        /// Loads data through the single-request data workflow.
        /// </summary>
        public void LoadData(IDataRequest request) => dataWorkflowService.GetDataWorkflow.ProcessRequest(request);

        public void LoadDataStatistics(IDataStatisticsRequest request) =>
            dataWorkflowService.GetDataStatisticsWorkflow.ProcessRequest(request);

        /// <summary>
        /// Loads the Eos statistics
        /// </summary>
        /// <param name="request">The request containing list of requested parameters</param>
        public void LoadEosStatistics(IBatchEosStatisticsRequest request) =>
            dataWorkflowService.GetEosStatisticsWorkflow.ProcessRequest(request);

        /// <summary>
        /// Loads sample data through the sample data workflow.
        /// </summary>
        public void LoadSampleData(ISampleDataRequest request) =>
            dataWorkflowService.GetSampleDataWorkflow.ProcessRequest(request);
    }
}
