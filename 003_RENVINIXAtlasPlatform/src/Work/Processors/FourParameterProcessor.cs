/*
 * Wraps a filter delegate and a process delegate over four arguments for ProcessorBase. Each call
 * is prefixed with the shared Context, whose first/last flags and token ProcessorBase sets before
 * the process delegate runs.
 */
using System;

using RENVINIX.Atlas.Api.Work;

namespace RENVINIX.Atlas.Platform.Work.Processors
{
    internal sealed class FourParameterProcessor<T1, T2, T3, T4> : ProcessorBase
    {
        public FourParameterProcessor(Guid workId, IProcessorOptions options, Func<IProcessorContext, T1, T2, T3, T4, ProcessorFilterResult> filter, Action<IProcessorContext, T1, T2, T3, T4> processor, Action updater) : base(workId, options, updater)
        {
            this.filter = filter;
            this.processor = processor;
        }

        #region Public

        /// <summary>
        /// A null filter lets every item continue; the process delegate has no such fallback and
        /// must not be null.
        /// </summary>
        public ProcessorFilterResult Filter(T1 argument1, T2 argument2, T3 argument3, T4 argument4) => filter is null ? ProcessorFilterResult.Continue : filter(Context, argument1, argument2, argument3, argument4);

        public void Process(T1 argument1, T2 argument2, T3 argument3, T4 argument4) => processor(Context, argument1, argument2, argument3, argument4);

        #endregion

        #region Fields

        private readonly Func<IProcessorContext, T1, T2, T3, T4, ProcessorFilterResult> filter;
        private readonly Action<IProcessorContext, T1, T2, T3, T4> processor;

        #endregion
    }
}
