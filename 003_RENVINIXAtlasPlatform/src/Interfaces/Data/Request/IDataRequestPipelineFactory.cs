/*
 * Declares a factory returning lists of pipeline stages: pre, main and post stages for plain and
 * sample requests, plus main stages for composite and composite sample requests.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using RENVINIX.Atlas.Platform.Interfaces.Data.Request.Pipeline;

namespace RENVINIX.Atlas.Platform.Interfaces.Data.Request
{
    internal interface IDataRequestPipelineFactory
    {
        IList<ICompositeRequestPipeline> CreateCompositeDataRequestPipeline();
        IList<ICompositeSampleRequestPipeline> CreateCompositeSampleRequestPipeline();
        IList<IRequestPipeline> CreateDataRequestPipeline();
        /// <summary>
        /// Pre and post stages for plain requests share the IRequestPipeline type with the main
        /// stage list.
        /// </summary>
        IList<IRequestPipeline> CreatePostRequestPipeline();
        IList<IRequestPipeline> CreatePreRequestPipeline();
        IList<ISampleRequestPipeline> CreateSamplePostRequestPipeline();
        IList<ISampleRequestPipeline> CreateSamplePreRequestPipeline();
        IList<ISampleRequestPipeline> CreateSampleRequestPipeline();
    }
}
