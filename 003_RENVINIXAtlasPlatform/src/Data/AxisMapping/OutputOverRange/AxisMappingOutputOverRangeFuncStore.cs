/*
 * Thread-safe map from composite session key to its range function, backed by a
 * ConcurrentDictionary.
 */
using RENVINIX.Atlas.Api.AxisMapping;
using SELNEVO.Core;
using System;
using System.Collections.Concurrent;

namespace RENVINIX.Atlas.Platform.Data.AxisMapping.OutputOverRange
{
    internal class AxisMappingOutputOverRangeFuncStore : IAxisMappingOutputOverRangeFuncStore
    {
        private readonly ConcurrentDictionary<CompositeSessionKey, Func<long, long, XAxisMappingOutputResult>> store = new ConcurrentDictionary<CompositeSessionKey, Func<long, long, XAxisMappingOutputResult>>();

        /// <summary>
        /// Does not replace an existing entry; returns false when the key already has a function.
        /// </summary>
        public bool TryAddValue(CompositeSessionKey compositeSessionKey, Func<long, long, XAxisMappingOutputResult> func)
        {
            return store.TryAdd(compositeSessionKey, func);
        }

        public bool TryGetValue(CompositeSessionKey compositeSessionKey, out Func<long, long, XAxisMappingOutputResult> func)
        {
            return store.TryGetValue(compositeSessionKey, out func);
        }

        /// <summary>
        /// The removed function is discarded; the result is false when the key was not present.
        /// </summary>
        public bool TryRemove(CompositeSessionKey compositeSessionKey)
        {
            return store.TryRemove(compositeSessionKey, out _);
        }
    }
}
