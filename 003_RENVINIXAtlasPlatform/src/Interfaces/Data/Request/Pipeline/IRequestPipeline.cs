/*
 * One stage for a single parameter controller; results passes by ref, so a stage may replace the
 * list entirely.
 */
using System.Collections.Generic;
using RENVINIX.Atlas.Api.Data.Request;
using RENVINIX.Atlas.Api.Data.Parameters;

namespace RENVINIX.Atlas.Platform.Interfaces.Data.Request.Pipeline
{
    internal interface IRequestPipeline
    {
        bool Process(IRequest request, IParameterController parameterController, ref IList<IDataResult> results);
    }
}
