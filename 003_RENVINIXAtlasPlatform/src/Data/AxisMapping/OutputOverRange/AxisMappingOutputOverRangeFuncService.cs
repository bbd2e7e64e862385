/*
 * Hands out one cached range function per composite session key, building it through the factory
 * on the first request and keeping it in the store until TryRemove. A function binds its session
 * when it is built, so after TryRemove the next TryGet builds one from the current sessions.
 */
using RENVINIX.Atlas.Api.AxisMapping;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Platform.Interfaces.Data;
using SELNEVO.Core;
using System;

namespace RENVINIX.Atlas.Platform.Data.AxisMapping.OutputOverRange
{
    internal class AxisMappingOutputOverRangeFuncService : IAxisMappingOutputOverRangeFuncService
    {
        private readonly ICompositeSessionContainerController compositeSessionContainerController;
        private readonly IXAxisMappingAdapter axisMapping;
        private readonly IAxisMappingOutputOverRangeFuncFactory factory;
        private readonly IAxisMappingOutputOverRangeFuncStore store;
        private readonly ILogger logger;

        public AxisMappingOutputOverRangeFuncService(ICompositeSessionContainerController compositeSessionContainerController, IXAxisMappingAdapter xAxisMapping, IAxisMappingOutputOverRangeFuncFactory factory, IAxisMappingOutputOverRangeFuncStore store, ILogger logger)
        {
            this.compositeSessionContainerController = compositeSessionContainerController;
            this.axisMapping = xAxisMapping;
            this.factory = factory;
            this.store = store;
            this.logger = logger;
        }

        /// <summary>
        /// Returns true on every path; when two callers miss at once, both build a function, the
        /// store keeps the first one added, and the other caller still uses its own function for
        /// this call.
        /// </summary>
        public bool TryGet(CompositeSessionKey compositeSessionKey, out Func<long, long, XAxisMappingOutputResult> func)
        {
            if (store.TryGetValue(compositeSessionKey, out func))
            {
                return true;
            }

            func = factory.Create(compositeSessionContainerController, axisMapping, compositeSessionKey);
            store.TryAddValue(compositeSessionKey, func);
            return true;
        }

        /// <summary>
        /// Returns false and logs a warning when no function was stored for the key.
        /// </summary>
        public bool TryRemove(CompositeSessionKey compositeSessionKey)
        {
            if (store.TryRemove(compositeSessionKey))
            {
                return true;
            }

            logger.Warning($"Failed to remove FuncToGetXAxisMappingOutputOverRange for composite session {compositeSessionKey}");
            return false;
        }
    }
}
