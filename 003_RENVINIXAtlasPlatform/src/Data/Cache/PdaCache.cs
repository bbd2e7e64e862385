/*
 * Keeps PDA adapters in a two-level concurrent map, with the session key outside and the adapter's
 * ParameterIdentifier inside, plus a parallel map of reference counts keyed the same way. Adding
 * refuses a second adapter for the same parameter in a session, and removing a session or a single
 * parameter disposes the adapters taken out. The counts are separate from the adapters:
 * incrementing or decrementing never adds or removes adapters, and removing a session leaves its
 * counts in place, so callers pair the counters with TryAdd and TryRemove themselves.
 */
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Data.ParameterDataAccess;
using RENVINIX.Atlas.Platform.Interfaces.Data.Cache;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace RENVINIX.Atlas.Platform.Data.Cache
{
    /// <summary>
    /// A cache for PDAs where each parameter specific PDA is cached by associated session Id.
    /// </summary>
    internal sealed class PdaCache<TKey, TPdaAdapter> : IPdaCache<TKey, TPdaAdapter> where TPdaAdapter : IPdaAdapter
    {
        private readonly ILogger logger;
        /// <summary>
        /// Inner dictionaries are created on demand by TryAdd and dropped only by TryRemove(key).
        /// </summary>
        private readonly ConcurrentDictionary<TKey, ConcurrentDictionary<string, TPdaAdapter>> parameterDataAccessCacheBySession;

        /// <summary>
        /// Inner dictionaries are created on the first increment or decrement for a session, and no
        /// method here removes them.
        /// </summary>
        private readonly ConcurrentDictionary<TKey, ConcurrentDictionary<string, int>> parameterDataAccessCacheBySessionCount;

        public PdaCache(ILogger logger) : this(logger, new ConcurrentDictionary<TKey, ConcurrentDictionary<string, TPdaAdapter>>(), new ConcurrentDictionary<TKey, ConcurrentDictionary<string, int>>())
        {
        }

        /// <summary>
        /// Lets existing dictionaries be injected; the public constructor passes in empty ones.
        /// </summary>
        internal PdaCache(ILogger logger, ConcurrentDictionary<TKey, ConcurrentDictionary<string, TPdaAdapter>> parameterDataAccessCacheBySession, ConcurrentDictionary<TKey, ConcurrentDictionary<string, int>> parameterDataAccessCacheBySessionCount)
        {
            this.logger = logger;
            this.parameterDataAccessCacheBySession = parameterDataAccessCacheBySession;
            this.parameterDataAccessCacheBySessionCount = parameterDataAccessCacheBySessionCount;
        }

        public bool TryAdd(TKey key, TPdaAdapter pda)
        {
            // The session dictionary is created before the duplicate check, so a refused add can
            // still leave an empty entry for the session.
            ConcurrentDictionary<string, TPdaAdapter> parameterSpecificPdaCache = parameterDataAccessCacheBySession.GetOrAdd(key, _ => new ConcurrentDictionary<string, TPdaAdapter>());

            // Ensure we are not trying to add PDAs with the same name, even if we have a session specific dictionary.
            if (parameterSpecificPdaCache.ContainsKey(pda.ParameterIdentifier))
            {
                // The adapter already cached for this parameter is kept and the new one is not
                // stored.
                logger.Trace($"Failed to add PDA for parameter {pda.ParameterIdentifier} into cache as it already exists.");
                return false;
            }

            // This can still fail if another thread adds the same identifier between the check
            // above and this call; that case is logged as an error.
            bool wasAdded = parameterSpecificPdaCache.TryAdd(pda.ParameterIdentifier, pda);
            if (!wasAdded)
            {
                LogError("Failed to add PDA to cache, unknown error adding to session specific dictionary:", key, pda);
                return false;
            }

            return true;
        }

        public bool TryGet(TKey key, string pdaIdentifier, out TPdaAdapter pda)
        {
            if (parameterDataAccessCacheBySession.TryGetValue(key, out ConcurrentDictionary<string, TPdaAdapter> parameterSpecificPdaCache))
            {
                return parameterSpecificPdaCache.TryGetValue(pdaIdentifier, out pda);
            }

            // With no entry for the session, the out value is default, which is null when
            // TPdaAdapter is a reference type.
            pda = default(TPdaAdapter);
            return false;
        }

        public bool TryRemove(TKey key)
        {
            // When the key is absent the out dictionary is null, so the block below is skipped and
            // false is returned.
            bool wasRemoved = parameterDataAccessCacheBySession.TryRemove(key, out ConcurrentDictionary<string, TPdaAdapter> parameterSpecificPdaCache);

            // Ensure all session specific PDAs are disposed of, we do not expect these to be used after removing their session.
            if (parameterSpecificPdaCache != null)
            {
                foreach (KeyValuePair<string, TPdaAdapter> pdaEntry in parameterSpecificPdaCache)
                {
                    pdaEntry.Value.TryDispose();
                }

                // Emptied after disposal so the dictionary holds no disposed adapters for anyone
                // still referencing it.
                parameterSpecificPdaCache.Clear();
            }

            return wasRemoved;
        }

        public bool TryRemove(TKey key, string parameterIdentifier)
        {
            if (parameterDataAccessCacheBySession.TryGetValue(key, out ConcurrentDictionary<string, TPdaAdapter> parameterSpecificPdaCache))
            {
                bool removedSession = parameterSpecificPdaCache.TryRemove(parameterIdentifier, out TPdaAdapter removedPda);
                removedPda.TryDispose();

                return removedSession;
            }

            return false;
        }

        /// <summary>
        /// Returns the count after the increment; the first call for a session and parameter stores
        /// and returns 1, and a second returns 2.
        /// </summary>
        public int IncrementRefCounter(TKey sessionKey, string parameterIdentifier)
        {
            ConcurrentDictionary<string, int> parameterSpecificRefCounts = parameterDataAccessCacheBySessionCount.GetOrAdd(sessionKey, _ => new ConcurrentDictionary<string, int>());
            // The read and the write below run under a lock on the session's count dictionary,
            // so concurrent increments cannot both store the same value.
            lock (parameterSpecificRefCounts)
            {
                if (parameterSpecificRefCounts.ContainsKey(parameterIdentifier))
                {
                    parameterSpecificRefCounts.TryGetValue(parameterIdentifier, out int currentCount);
                    int newCount = currentCount + 1;
                    parameterSpecificRefCounts[parameterIdentifier] = newCount;
                    return newCount;
                }

                parameterSpecificRefCounts.TryAdd(parameterIdentifier, 1);
                return 1;
            }
        }

        /// <summary>
        /// Uses the same lock as IncrementRefCounter, so the two cannot interleave for one session;
        /// for example, two increments followed by one decrement return 1.
        /// </summary>
        public int DecrementRefCounter(TKey sessionKey, string parameterIdentifier)
        {
            ConcurrentDictionary<string, int> parameterSpecificRefCounts = parameterDataAccessCacheBySessionCount.GetOrAdd(sessionKey, _ => new ConcurrentDictionary<string, int>());
            lock (parameterSpecificRefCounts)
            {
                if (parameterSpecificRefCounts.ContainsKey(parameterIdentifier))
                {
                    parameterSpecificRefCounts.TryGetValue(parameterIdentifier, out int currentCount);
                    int newCount = currentCount - 1;
                    // A count that reaches zero stays in the dictionary, so a later increment
                    // continues from it.
                    parameterSpecificRefCounts[parameterIdentifier] = newCount;
                    return newCount;
                }
            }

            // Returned when the parameter has no count for the session; an empty count dictionary
            // for the session is still created by the GetOrAdd above.
            return -1;
        }

        /// <summary>
        /// Writes the message and then one line per detail, with each label left-aligned in a
        /// 20-character column by the {0, -20} format.
        /// </summary>
        private void LogError(string message, TKey key, TPdaAdapter pda)
        {
            logger.Error(message);
            logger.Error("  {0, -20}: {1}", "PDA Type", typeof(TPdaAdapter).Name);
            logger.Error("  {0, -20}: {1}", "Key", key);
            logger.Error("  {0, -20}: {1}", "Key Type", typeof(TKey));
            logger.Error("  {0, -20}: {1}", "Parameter", pda.ParameterIdentifier);
        }
    }
}
