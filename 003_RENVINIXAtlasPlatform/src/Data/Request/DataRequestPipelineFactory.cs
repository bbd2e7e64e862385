/*
 * Builds the ordered lists of pipeline stages used for each kind of data request. The four
 * services are injected once and handed to the stages that need them. Every method returns a new
 * list with new stage instances, so callers never share a list or a stage between calls.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

using RENVINIX.Atlas.Api.AxisMapping;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Data;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Platform.Data.Request.Pipelines;
using RENVINIX.Atlas.Platform.Interfaces.Data.Request;
using RENVINIX.Atlas.Platform.Interfaces.Data.Request.Pipeline;

namespace RENVINIX.Atlas.Platform.Data.Request
{
    [ExcludeFromCodeCoverage]
    internal sealed class DataRequestPipelineFactory : IDataRequestPipelineFactory
    {
        private readonly IDefaultXAxisMappingProvider defaultXAxisMappingProvider;
        private readonly ILogger logger;
        private readonly ISessionService sessionService;
        private readonly IAutoFitHelper autoFitHelper;

        public DataRequestPipelineFactory(IDefaultXAxisMappingProvider defaultXAxisMappingProvider, ILogger logger, ISessionService sessionService, IAutoFitHelper autoFitHelper)
        {
            this.defaultXAxisMappingProvider = defaultXAxisMappingProvider;
            this.logger = logger;
            this.sessionService = sessionService;
            this.autoFitHelper = autoFitHelper;
        }

        /// <summary>
        /// Each call also creates a new DistanceTimestampsBufferManager, so buffer state is not
        /// shared between pipelines from separate calls.
        /// </summary>
        public IList<ICompositeRequestPipeline> CreateCompositeDataRequestPipeline()
        {
            return new List<ICompositeRequestPipeline>
            {
                new GetCompositeDataPipeline(defaultXAxisMappingProvider, sessionService, logger, autoFitHelper, new DistanceTimestampsBufferManager())
            };
        }

        /// <summary>
        /// Returns a single stage with no dependencies.
        /// </summary>
        public IList<ICompositeSampleRequestPipeline> CreateCompositeSampleRequestPipeline()
        {
            return new List<ICompositeSampleRequestPipeline>
            {
                new GetCompositeSampleDataPipeline()
            };
        }

        /// <summary>
        /// Only the axis mapping provider and logger are passed here; session service and auto-fit
        /// helper are not used by this stage.
        /// </summary>
        public IList<IRequestPipeline> CreateDataRequestPipeline()
        {
            return new List<IRequestPipeline>
            {
                new GetDataPipeline(this.defaultXAxisMappingProvider, logger),
            };
        }

        /// <summary>
        /// Returns a new empty list each time, so no post-request stages are registered.
        /// </summary>
        public IList<IRequestPipeline> CreatePostRequestPipeline()
        {
            return new List<IRequestPipeline>();
        }

        /// <summary>
        /// Returns a new empty list each time, so no pre-request stages are registered.
        /// </summary>
        public IList<IRequestPipeline> CreatePreRequestPipeline()
        {
            return new List<IRequestPipeline>();
        }

        public IList<ISampleRequestPipeline> CreateSamplePostRequestPipeline()
        {
            return new List<ISampleRequestPipeline>();
        }

        public IList<ISampleRequestPipeline> CreateSamplePreRequestPipeline()
        {
            return new List<ISampleRequestPipeline>();
        }

        /// <summary>
        /// Returns one new GetSampleDataPipeline, which takes no constructor arguments.
        /// </summary>
        public IList<ISampleRequestPipeline> CreateSampleRequestPipeline()
        {
            return new List<ISampleRequestPipeline>
            {
                new GetSampleDataPipeline()
            };
        }
    }
}
