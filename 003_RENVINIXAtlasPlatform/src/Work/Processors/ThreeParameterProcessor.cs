/*
 * Adapts a filter delegate and a process delegate over three arguments to ProcessorBase, passing
 * the shared Context first on each call.
 */
using System;

using RENVINIX.Atlas.Api.Work;

namespace RENVINIX.Atlas.Platform.Work.Processors
{
    internal sealed class ThreeParameterProcessor<T1, T2, T3> : ProcessorBase
    {
        public ThreeParameterProcessor(Guid workId, IProcessorOptions options, Func<IProcessorContext, T1, T2, T3, ProcessorFilterResult> filter, Action<IProcessorContext, T1, T2, T3> processor, Action updater) : base(workId, options, updater)
        {
            this.filter = filter;
            this.processor = processor;
        }

        #region Public

        /// <summary>
        /// Without a filter every item continues; Process has no such fallback, so the process
        /// delegate must be non-null.
        /// </summary>
        public ProcessorFilterResult Filter(T1 argument1, T2 argument2, T3 argument3) => filter is null ? ProcessorFilterResult.Continue : filter(Context, argument1, argument2, argument3);

        /// <summary>
        /// Context here carries the item's first/last flags and token.
        /// </summary>
        public void Process(T1 argument1, T2 argument2, T3 argument3) => processor(Context, argument1, argument2, argument3);

        #endregion

        #region Fields

        private readonly Func<IProcessorContext, T1, T2, T3, ProcessorFilterResult> filter;
        private readonly Action<IProcessorContext, T1, T2, T3> processor;

        #endregion
    }
}
