/*
 * Adapts a filter delegate and a process delegate over five arguments to ProcessorBase. The
 * processor's shared Context is passed as the first argument of each call, so the delegates can
 * read the item's first/last flags and token.
 */
using System;

using RENVINIX.Atlas.Api.Work;

namespace RENVINIX.Atlas.Platform.Work.Processors
{
    internal sealed class FiveParameterProcessor<T1, T2, T3, T4, T5> : ProcessorBase
    {
        public FiveParameterProcessor(Guid workId, IProcessorOptions options, Func<IProcessorContext, T1, T2, T3, T4, T5, ProcessorFilterResult> filter, Action<IProcessorContext, T1, T2, T3, T4, T5> processor, Action updater) : base(workId, options, updater)
        {
            this.filter = filter;
            this.processor = processor;
        }

        #region Public

        /// <summary>
        /// With no filter, every item continues; Process has no null check, so the process delegate
        /// must be supplied.
        /// </summary>
        public ProcessorFilterResult Filter(T1 argument1, T2 argument2, T3 argument3, T4 argument4, T5 argument5) => filter is null ? ProcessorFilterResult.Continue : filter(Context, argument1, argument2, argument3, argument4, argument5);

        public void Process(T1 argument1, T2 argument2, T3 argument3, T4 argument4, T5 argument5) => processor(Context, argument1, argument2, argument3, argument4, argument5);

        #endregion

        #region Fields

        private readonly Func<IProcessorContext, T1, T2, T3, T4, T5, ProcessorFilterResult> filter;
        private readonly Action<IProcessorContext, T1, T2, T3, T4, T5> processor;

        #endregion
    }
}
