/*
 * One stage of composite data processing; because results is passed by ref, a stage can replace
 * the whole dictionary, not only add to it, and it also returns a boolean.
 */
using System.Collections.Generic;
using RENVINIX.Atlas.Api.Data.Request;
using RENVINIX.Atlas.Api.Data.Parameters;
using RENVINIX.Atlas.Platform.Data.Request;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Platform.Interfaces.Data.Request.Pipeline
{
    internal interface ICompositeRequestPipeline
    {
        bool Process(CompositeDataRequest request, ref IDictionary<CompositeSessionKey, IDataResult> results);
    }
}
