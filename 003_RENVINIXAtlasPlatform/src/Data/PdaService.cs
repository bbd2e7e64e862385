/*
 * Creates and caches PDAs for single composite sessions and for session containers, and also
 * formats parameter values and builds evenly spaced nanosecond timestamps. Each Get call first
 * checks a failure set of (key, identifier) pairs. It then finds the session controller or
 * container, and under one lock either reuses the matching cached PDA or builds a new one and
 * caches it. A null build adds the pair to the failure set, so later calls return null without
 * trying again until RemoveInErrorPda clears that key. RemoveFromCache drops cached PDAs, and for
 * sessions also the cached controller, so the next call builds them again.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Data.ParameterDataAccess;
using RENVINIX.Atlas.Api.Data.Parameters;
using RENVINIX.Atlas.Platform.Interfaces;
using RENVINIX.Atlas.Platform.Interfaces.Data;
using RENVINIX.Atlas.Platform.Interfaces.Data.Adapters;
using RENVINIX.Atlas.Platform.Interfaces.Data.Cache;
using RENVINIX.Atlas.Platform.Interfaces.Data.Parameters;
using SELNEVO.Core;
using System.Linq;

namespace RENVINIX.Atlas.Platform.Data
{
    internal sealed class PdaService : IPdaServiceInternal
    {
        /// <summary>
        /// Nanoseconds per second: TimestampsFor uses it to turn a nanosecond span and a frequency
        /// in hertz into a sample count and a step.
        /// </summary>
        private const long HertzToNanoSeconds = (long) 1e9;

        /// <summary>
        /// The failure sets start empty here, and sessionCache starts empty at its field
        /// initializer; the two PDA caches are supplied from outside.
        /// </summary>
        public PdaService(ILogger logger, ISessionManagerAdapter sessionManager, 
            IPdaCache<CompositeSessionKey, ICompositePdaAdapter> compositePdaCache,
            IPdaCache<CompositeSessionContainerKey, ICompositeContainerPdaAdapter> compositeContainerPdaCache,
            IDataValueFormattingService dataValueFormattingService, IFormatStringConverter formatStringConverter)
        {
            this.logger = logger;
            this.compositePdaCache = compositePdaCache;
            this.compositeContainerPdaCache = compositeContainerPdaCache;
            this.sessionManager = sessionManager;
            this.dataValueFormattingService = dataValueFormattingService;
            this.formatStringConverter = formatStringConverter;
            compositeContainerPdaInError = new HashSet<KeyValuePair<CompositeSessionContainerKey, string>>();
            compositePdaInError = new HashSet<KeyValuePair<CompositeSessionKey, string>>();
        }

        public ICompositePdaAdapter GetCompositePda(CompositeSessionKey compositeSessionKey,
            string parameterIdentifier)
        {
            // This check runs before any lookup, so a pair that failed once gives null at once,
            // with no further log entry, until RemoveInErrorPda clears its session key.
            if (IsInError(compositeSessionKey, parameterIdentifier))
            {
                return null;
            }

            // May scan every container on a cache miss; a null result is logged as an error, and
            // the pair is not added to the failure set.
            var sessionController = GetCompositeSessionController(compositeSessionKey);

            if (sessionController == null)
            {
                logger.Error(
                    $"Failed to create PDA for session as it could not be retrieved from the session manager. Session key: {compositeSessionKey}");

                return null;
            }

            // The cache read, the build and the cache add all run under one lock, so two callers
            // asking for the same pair cannot both build a PDA through this method.
            lock (locker)
            {
                if (compositePdaCache.TryGet(compositeSessionKey, parameterIdentifier, out ICompositePdaAdapter pda))
                {
                    // A cache hit is used only when its identifier equals the requested one;
                    // otherwise control falls through to build a new PDA for this pair.
                    if (pda.ParameterIdentifier == parameterIdentifier)
                    {
                        // Removing it makes the next request for this pair miss the cache and
                        // build a new PDA.
                        if (pda.IsInvalidated)
                        {
                            logger.Trace(
                                $"Removing invalidated PDA from cache. Session: {compositeSessionKey}  Parameter: {parameterIdentifier}");
                            RemoveFromCache(compositeSessionKey, parameterIdentifier);
                        }
                        return pda;
                    }

                    logger.Debug(
                        $"PDA found in cache, but it's parameter identifier didn't match.  A new PDA will be created.  Expected: {parameterIdentifier}  Actual: {pda.ParameterIdentifier}");
                }

                // Only a null here marks the pair as failed.
                pda = sessionController.CreateParameterDataAccess(parameterIdentifier);

                if (pda != null)
                {
                    compositePdaCache.TryAdd(compositeSessionKey, pda);
                    return pda;
                }
                // A null from the controller marks the pair as failed; the failure set is read
                // and written only under the lock.
                compositePdaInError.Add(new KeyValuePair<CompositeSessionKey, string>(compositeSessionKey, parameterIdentifier));
                return null;
            }

        }

        public ICompositeContainerPdaAdapter GetContainerPda(
            CompositeSessionContainerKey compositeSessionContainerKey,
            IParameterSetController parameterSetController)
        {
            // The single identifier string from the parameter set keys the failure set, the cache
            // lookup and the build, so a different parameter selection gets its own entry.
            var identifier = parameterSetController.GetAvailableParameterIdentifierList();

            if (IsInError(compositeSessionContainerKey, identifier))
            {
                return null;
            }

            var container = sessionManager.GetCompositeContainer(compositeSessionContainerKey);

            if (container == null)
            {
                // Unlike the session path, a missing container is logged at debug level; it is not
                // recorded as a failure either.
                logger.Debug(
                    $"Failed to create PDA for session as it could not be retrieved from the cache. Container Session key: {compositeSessionContainerKey}");

                return null;
            }

            lock (locker)
            {
                // Same hit, mismatch and invalidation handling as GetCompositePda, keyed by
                // container and identifier list.
                if (compositeContainerPdaCache.TryGet(compositeSessionContainerKey, identifier, out var pda))
                {
                    if (pda.ParameterIdentifier == identifier)
                    {
                        if (pda.IsInvalidated)
                        {
                            logger.Trace(
                                $"Removing invalidated PDA from cache. Container session: {compositeSessionContainerKey}  Parameter: {identifier}");
                            RemoveFromCache(compositeSessionContainerKey, identifier);
                        }
                        return pda;
                    }


                    logger.Debug(
                        $"PDA found in cache, but it's parameter identifier didn't match.  A new PDA will be created.  Expected: {identifier}  Actual: {pda.ParameterIdentifier}");
                }

                // DistinctBy keeps one controller per session key, so ToDictionary cannot throw on
                // a duplicate key when two controllers share a session; each session maps to that
                // controller's DataAccessIdentifier.
                var sessions = parameterSetController.AvailableParameterControllers
                    .DistinctBy(x => x.CompositeSessionKey)
                    .ToDictionary(x => x.CompositeSessionKey,
                        y => y.DataAccessIdentifier);

                pda = container.CreateParameterDataAccess(sessions, identifier);

                if (pda != null)
                {
                    compositeContainerPdaCache.TryAdd(compositeSessionContainerKey, pda);
                    return pda;
                }

                // Recorded under the lock, like the session failure set.
                compositeContainerPdaInError.Add(new KeyValuePair<CompositeSessionContainerKey, string>(compositeSessionContainerKey, identifier));
                return null;
            }

        }

        /// <summary>
        /// Returns one string per input value, in the same order; an empty input gives an empty
        /// array.
        /// </summary>
        public string[] GetFormattedValues(IParameter parameter, double[] values)
        {
            var result = new string[values.Length];

            // Converting the format string to IDataValueConversion is done once as it's 
            // rather expensive, but doesn't change from value to value.
            var conversion = GetDataValueConversion(parameter.FormatString);

            for (var index = 0; index < values.Length; index++)
            {
                // The TryFormat result is ignored: a null or empty output becomes an empty string,
                // and any other output is trimmed, so " 12.5 " becomes "12.5".
                dataValueFormattingService.TryFormat(parameter.Conversion, conversion, values[index], out string formattedValue);
                result[index] = string.IsNullOrEmpty(formattedValue) ? string.Empty : formattedValue.Trim();
            }

            return result;
        }

        /// <summary>
        /// Takes the lock because HashSet is not thread-safe and the Get methods write to it under
        /// the same lock.
        /// </summary>
        public bool IsInError(CompositeSessionKey compositeSessionKey, string parameterDataAccessIdentifier)
        {
            lock (locker)
            {
                return compositePdaInError.Contains(new KeyValuePair<CompositeSessionKey, string>(compositeSessionKey,parameterDataAccessIdentifier));
            }
        }

        public bool IsInError(CompositeSessionContainerKey compositeSessionContainerKey,
            string parameterDataAccessIdentifier)
        {
            lock (locker)
            {
                return compositeContainerPdaInError.Contains(new KeyValuePair<CompositeSessionContainerKey, string>(compositeSessionContainerKey, parameterDataAccessIdentifier));
            }
        }

        /// <summary>
        /// Example: start 0, end 1000000000, 10 Hz gives (1e9 * 10) / 1e9 = 10 samples, a step of
        /// 1e9 / 10 = 100000000 ns, and timestamps 0, 100000000, and so on up to 900000000; end
        /// itself is never included.
        /// </summary>
        public long[] TimestampsFor(long start, long end, double frequency)
        {
            var sampleCount = Convert.ToInt64((end - start) * frequency / HertzToNanoSeconds);
            var interval = (long)(HertzToNanoSeconds / frequency);

            var timestamps = new long[sampleCount];

            // A span too short for one sample rounds to zero; for example 40 ns at 10 Hz gives
            // 4e-7, which rounds to 0, so an empty array is returned.
            if (sampleCount == 0)
            {
                return timestamps;
            }

            timestamps[0] = start;
            for (int i = 1; i < sampleCount; i++)
            {
                // The step is truncated to whole nanoseconds and then added again and again; for
                // example 3 Hz gives 333333333 ns per step.
                timestamps[i] = timestamps[i - 1] + interval;
            }

            return timestamps;
        }

        /// <summary>
        /// Removing the controller from sessionCache forces the next lookup to scan the session
        /// manager again; the failure set for the key is left alone.
        /// </summary>
        public void RemoveFromCache(CompositeSessionKey compositeSessionKey)
        {
            sessionCache.TryRemove(compositeSessionKey, out ICompositeSessionAdapter removedController);
            compositePdaCache.TryRemove(compositeSessionKey);
        }

        public void RemoveFromCache(CompositeSessionContainerKey compositeSessionContainerKey)
        {
            compositeContainerPdaCache.TryRemove(compositeSessionContainerKey);
        }

        /// <summary>
        /// Drops every failure entry for this session key, whatever its identifier, so the next Get
        /// call for that session tries a build again.
        /// </summary>
        public void RemoveInErrorPda(CompositeSessionKey compositeSessionKey)
        {
            lock (locker)
            {
                compositePdaInError.RemoveWhere(x => x.Key == compositeSessionKey);
            }
        }

        public void RemoveInErrorPda(CompositeSessionContainerKey compositeSessionContainerKey)
        {
            lock (locker)
            {
                compositeContainerPdaInError.RemoveWhere(x => x.Key == compositeSessionContainerKey);
            }
        }

        // Get composite session controller.
        private ICompositeSessionAdapter GetCompositeSessionController(CompositeSessionKey compositeSessionKey)
        {
            // The cache holds only controllers found in an earlier scan; a miss falls through to a
            // scan of all containers.
            if (sessionCache.TryGetValue(compositeSessionKey, out ICompositeSessionAdapter sessionController))
            {
                return sessionController;
            }

            foreach (var container in sessionManager.CompositeSessionContainers.Values)
            {
                // Picks the first adapter whose Key equals the session key; the first container
                // that has one wins.
                sessionController =
                    container.CompositeSessionAdapters.FirstOrDefault(s => s.Key == compositeSessionKey);

                if (sessionController != null)
                {
                    // If another thread has already added this key, TryAdd leaves that entry in
                    // place, and this call still returns the controller it found.
                    sessionCache.TryAdd(compositeSessionKey, sessionController);
                    return sessionController;
                }
            }

            return null;
        }

        private IDataValueConversion GetDataValueConversion(string formatString)
        {
            // When the format string cannot be converted, the fallback conversion prints the value
            // through a plain "{0}" string format, so formatting still gives output.
            if (!formatStringConverter.TryConvert(formatString, out var dataValueConversion))
            {
                dataValueConversion = DataValueConversion.Create("{0}", TransformInputType.String);
            }

            return dataValueConversion;
        }

        /// <summary>
        /// Removes a single (session, identifier) entry; the Get methods use it for invalidated
        /// PDAs.
        /// </summary>
        private void RemoveFromCache(CompositeSessionKey compositeSessionKey, string parameterIdentifier)
        {
            compositePdaCache.TryRemove(compositeSessionKey, parameterIdentifier);
        }

        private void RemoveFromCache(CompositeSessionContainerKey compositeSessionContainerKey,
            string parameterIdentifier)
        {
            compositeContainerPdaCache.TryRemove(compositeSessionContainerKey, parameterIdentifier);
        }

        /// <summary>
        /// Guards both failure sets and the get-or-build sequences in the two Get methods.
        /// </summary>
        private readonly object locker = new object();
        /// <summary>
        /// Filled only by GetCompositeSessionController, and emptied for a key only by
        /// RemoveFromCache(CompositeSessionKey).
        /// </summary>
        private readonly ConcurrentDictionary<CompositeSessionKey, ICompositeSessionAdapter> sessionCache = new ConcurrentDictionary<CompositeSessionKey, ICompositeSessionAdapter>();
        private readonly IPdaCache<CompositeSessionContainerKey, ICompositeContainerPdaAdapter> compositeContainerPdaCache;
        /// <summary>
        /// A set of (container key, identifier list) pairs whose build returned null; duplicate
        /// pairs collapse into one entry.
        /// </summary>
        private readonly HashSet<KeyValuePair<CompositeSessionContainerKey, string>> compositeContainerPdaInError;
        private readonly IPdaCache<CompositeSessionKey, ICompositePdaAdapter> compositePdaCache;
        /// <summary>
        /// A set of (session key, parameter identifier) pairs whose build returned null; read and
        /// written only under locker.
        /// </summary>
        private readonly HashSet<KeyValuePair<CompositeSessionKey, string>> compositePdaInError;
        private readonly ILogger logger;
        private readonly ISessionManagerAdapter sessionManager;

        private readonly IDataValueFormattingService dataValueFormattingService;
        private readonly IFormatStringConverter formatStringConverter;
    }
}
