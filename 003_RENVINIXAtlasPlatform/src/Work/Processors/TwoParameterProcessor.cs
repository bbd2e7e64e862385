/*
 * Adapts a filter delegate and a process delegate over two arguments to ProcessorBase, prefixing
 * each call with the shared Context.
 */
using System;

using RENVINIX.Atlas.Api.Work;

namespace RENVINIX.Atlas.Platform.Work.Processors
{
    internal sealed class TwoParameterProcessor<T1, T2> : ProcessorBase
    {
        public TwoParameterProcessor(Guid workId, IProcessorOptions options, Func<IProcessorContext, T1, T2, ProcessorFilterResult> filter, Action<IProcessorContext, T1, T2> processor, Action updater) : base(workId, options, updater)
        {
            this.filter = filter;
            this.processor = processor;
        }

        #region Public

        /// <summary>
        /// A null filter means every item continues; Process invokes its delegate without a null
        /// check, so that delegate must be supplied.
        /// </summary>
        public ProcessorFilterResult Filter(T1 argument1, T2 argument2) => filter is null ? ProcessorFilterResult.Continue : filter(Context, argument1, argument2);

        /// <summary>
        /// Reached only for items that CanProcess accepted.
        /// </summary>
        public void Process(T1 argument1, T2 argument2) => processor(Context, argument1, argument2);

        #endregion

        #region Fields

        private readonly Func<IProcessorContext, T1, T2, ProcessorFilterResult> filter;
        private readonly Action<IProcessorContext, T1, T2> processor;

        #endregion
    }
}
