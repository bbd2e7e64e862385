/*
 * Reads the samples of a mapping's single parameter input over a time range and passes them, with
 * their timestamps, to the mapping's Map method. GetXAxisMappingOutputOverRange checks the input
 * count, MapParameterInputToOutput fetches and filters the samples, and TryGetPdaForParameterInput
 * finds the parameter data source. That source is cached per session and alias, and the cache is
 * shared across calls under a lock. The result code tells callers why the output may be empty or
 * null.
 */
using RENVINIX.Atlas.Api.AxisMapping;
using RENVINIX.Atlas.Api.Data.ParameterDataAccess;
using RENVINIX.Atlas.Api.Extensions;
using SELNEVO.Core;
using RENVINIX.Atlas.Platform.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RENVINIX.Atlas.Platform.AxisMapping
{
    internal class XAxisMappedDataSource : IXAxisMappedDataSource
    {
        private readonly IXAxisMapping axisMapping;
        /// <summary>
        /// Guards every read and write of parameterInputPdas.
        /// </summary>
        private readonly object parameterInputPdasLock = new object();
        private readonly Dictionary<XAxisMappingParameterInputPdaKey, ParameterInputPdaLocker> parameterInputPdas;
        private readonly IPdaService pdaService;

        public XAxisMappedDataSource(IXAxisMapping axisMapping, IPdaService pdaService)
        {
            this.parameterInputPdas = new Dictionary<XAxisMappingParameterInputPdaKey, ParameterInputPdaLocker>();

            this.axisMapping = axisMapping;
            this.pdaService = pdaService;
        }

        public XAxisMappingOutputResult GetXAxisMappingOutputOverRange(CompositeSessionKey compositeSessionKey, long rangeStart, long rangeEnd, bool shouldOffset)
        {
            // No inputs throws here, and more than one input makes Single() throw
            // InvalidOperationException as well.
            if (!this.axisMapping.ParameterInputs.Any())
            {
                throw new InvalidOperationException("X-axis mapping must have one parameter input to get mapped X-axis output");
            }

            return MapParameterInputToOutput(compositeSessionKey, this.axisMapping.ParameterInputs.Single(), rangeStart, rangeEnd, shouldOffset);
        }

        private XAxisMappingOutputResult MapParameterInputToOutput(CompositeSessionKey compositeSessionKey, IXAxisMappingParameterInput parameterInput, long startTime, long endTime, bool shouldOffset)
        {
            // A zero-length range succeeds with empty output without touching any data source; a
            // reversed range is not caught by this check.
            if ((endTime - startTime) == 0)
            {
                return new XAxisMappingOutputResult(XAxisMappingOutputResultCode.Succeeded, new XAxisMappingOutput());
            }

            ICompositePdaAdapter pda;
            if (!TryGetPdaForParameterInput(compositeSessionKey, parameterInput, out pda))
            {
                return new XAxisMappingOutputResult(XAxisMappingOutputResultCode.ParameterIdentifierForParameterInputWasNotFound, new XAxisMappingOutput());
            }

            // Null per-source counts add zero. A total of zero returns NoSamplesFound with null
            // output, not empty output.
            long sampleCount = pda.GetSamplesCount(startTime, endTime).Values.Sum(x => x ?? 0);

            if (sampleCount == 0)
            {
                return new XAxisMappingOutputResult(XAxisMappingOutputResultCode.NoSamplesFound, null);
            }

            // Under default unchecked arithmetic, a count above int.MaxValue wraps; when the
            // result is not positive, no samples are read and empty output is returned.
            var intSampleCount = (int)sampleCount;

            XAxisMappingOutput output = null;

            if (intSampleCount > 0)
            {
                ParameterValues parameterValues = pda.GetAbsoluteSamples(intSampleCount, startTime, endTime);

                if (parameterValues.SampleCount > 0)
                {
                    // The timestamp list is seeded with the first returned timestamp, and the
                    // sample list below with the first valid value at or after startTime. Both
                    // start with one element and grow together, which keeps them the same length,
                    // as AddAliasedSamples requires.
                    var timestamps = new List<long>(parameterValues.SampleCount)
                    {
                        parameterValues.Timestamp [0]
                    };

                    // i is kept after the loop so the second loop resumes past the first valid
                    // sample. If no sample qualifies, i equals SampleCount, the second loop does
                    // nothing, and the output holds one point: Timestamp[0] paired with 0.0.
                    var i = 0;
                    double firstValidVal = 0.0;
                    for (; i < parameterValues.SampleCount; i++)
                    {
                        if (parameterValues.DataStatus[i].HasBitFlag(DataStatusType.Valid) && parameterValues.Timestamp[i] >= startTime)
                        {
                            firstValidVal = parameterValues.Data[i];
                            break;
                        }
                    }

                    var samples = new List<double>(parameterValues.SampleCount)
                    {
                        firstValidVal
                    };

                    // Later samples are kept only when they are valid and not after endTime,
                    // adding timestamp and value together. Example: with statuses valid, invalid,
                    // valid and all times in range, the result has two points.
                    for (int j = i + 1; j < parameterValues.SampleCount; j++)
                    {
                        if (parameterValues.DataStatus[j].HasBitFlag(DataStatusType.Valid) && parameterValues.Timestamp[j] <= endTime)
                        {
                            timestamps.Add(parameterValues.Timestamp[j]);
                            firstValidVal = parameterValues.Data[j];
                            samples.Add(firstValidVal);
                        }
                    }

                    XAxisMappingInput xAxisMappingInput = new XAxisMappingInput(startTime, endTime, timestamps.ToArray(), shouldOffset);

                    xAxisMappingInput.AddAliasedSamples(parameterInput.Alias, samples.ToArray());

                    output = this.axisMapping.Map(xAxisMappingInput);
                }
            }

            // Reached when the fetch returned no samples or Map returned null; callers still get
            // Succeeded, with empty output.
            if (output == null)
            {
                output = new XAxisMappingOutput();
            }

            return new XAxisMappingOutputResult(XAxisMappingOutputResultCode.Succeeded, output);
        }

        private bool TryGetPdaForParameterInput(
            CompositeSessionKey compositeSessionKey,
            IXAxisMappingParameterInput parameterInput,
            out ICompositePdaAdapter pda)
        
        {
            // An input without a parameter identifier is reported as not found, before the lock is
            // taken.
            if (string.IsNullOrEmpty(parameterInput.ParameterIdentifier))
            {
                pda = null;
                return false;
            }

            lock (parameterInputPdasLock)
            {
                // Entries are keyed by session and alias, so the same alias in another session
                // gets its own data source.
                var parameterInputPdaKey = new XAxisMappingParameterInputPdaKey(compositeSessionKey, parameterInput.Alias);
                ParameterInputPdaLocker parameterInputPda;

                if (this.parameterInputPdas.TryGetValue(parameterInputPdaKey, out parameterInputPda))
                {
                    // A cached entry is reused only if it yields a source for the current
                    // identifier that is neither invalidated nor disposed. Otherwise it is dropped
                    // and a fresh source is requested, which also covers an input that now points
                    // at another parameter.
                    if (parameterInputPda.TryGetPda(parameterInput.ParameterIdentifier, out pda) && !pda.IsInvalidated && !pda.IsDisposed)
                    {
                        return true;
                    }
                    else
                    {
                        this.parameterInputPdas.Remove(parameterInputPdaKey);
                    }
                }

                pda = this.pdaService.GetCompositePda(compositeSessionKey, parameterInput.ParameterIdentifier);

                var isValidPda = pda != null;

                // A null result is not cached, so the next call asks the service again.
                if (isValidPda)
                {
                    var newParameterInputPda = new ParameterInputPdaLocker(parameterInput.ParameterIdentifier, pda);
                    this.parameterInputPdas.Add(parameterInputPdaKey, newParameterInputPda);
                }

                return isValidPda;
            }
        }
    }
}
