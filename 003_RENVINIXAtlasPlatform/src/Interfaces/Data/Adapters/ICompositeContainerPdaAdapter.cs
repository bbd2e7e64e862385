/*
 * Declares an adapter contract that reads parameter data across a session container and returns
 * results keyed by CompositeSessionKey, so each composite session's values stay separate. Because
 * it extends IPdaAdapter, it also exposes an invalidation flag and can be disposed.
 */
using RENVINIX.Atlas.Api;
using SELNEVO.Core;
using System.Collections.Generic;

namespace RENVINIX.Atlas.Platform.Interfaces.Data.Adapters
{
    internal interface ICompositeContainerPdaAdapter : IPdaAdapter
    {
        /// <summary>
        /// dataResult is passed by ref, so the implementation may fill the caller's dictionary or
        /// assign a new one to the caller's variable.
        /// </summary>
        void GetNextData(long[] timestamps, bool interpolate, ref Dictionary<CompositeSessionKey, ParameterValues> dataResult);
        void GetNextData(long[] timestamps, SampleMode sampleMode, bool interpolate, ref Dictionary<CompositeSessionKey, ParameterValues> dataResult);
        /// <summary>
        /// The overload is chosen by argument type: GetNextSamples(100) binds to the int
        /// sampleCount form, and GetNextSamples(100L) binds to the long endTime form.
        /// </summary>
        Dictionary<CompositeSessionKey, ParameterValues> GetNextSamples(long endTime);
        Dictionary<CompositeSessionKey, ParameterValues> GetNextSamples(int sampleCount);
        Dictionary<CompositeSessionKey, ParameterValues> GetPreviousSamples(long endTime);
        Dictionary<CompositeSessionKey, ParameterValues> GetPreviousSamples(int sampleCount);
        /// <summary>
        /// Counts are nested first by composite session and then by SessionKey. Each count is
        /// long?, so an entry can hold no value.
        /// </summary>
        Dictionary<CompositeSessionKey, Dictionary<SessionKey, long?>> GetSamplesCount(long startTime, long endTime);
        Dictionary<CompositeSessionKey, Dictionary<SessionKey, long?>> GetSamplesCountEstimate(long startTime, long endTime);
        void GoTo(long time);
        void SetSampleIncrement(long increment);
    }
}
