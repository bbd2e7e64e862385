/*
 * Per-parameter sample stage; the single result passes by ref, so a stage can set or replace it.
 */
using RENVINIX.Atlas.Api.Data.Request;
using RENVINIX.Atlas.Api.Data.Parameters;

namespace RENVINIX.Atlas.Platform.Interfaces.Data.Request.Pipeline
{
    internal interface ISampleRequestPipeline
    {
        bool Process(ISampleRequest request, IParameterController parameterController, ref ISampleDataResult result);
    }
}
