/*
 * Adapts a filter delegate and a process delegate over one argument to ProcessorBase, prepending
 * the shared Context to each call.
 */
using System;

using RENVINIX.Atlas.Api.Work;

namespace RENVINIX.Atlas.Platform.Work.Processors
{
    internal sealed class OneParameterProcessor<T> : ProcessorBase
    {
        public OneParameterProcessor(Guid workId, IProcessorOptions options, Func<IProcessorContext, T, ProcessorFilterResult> filter, Action<IProcessorContext, T> processor, Action updater) : base(workId, options, updater)
        {
            this.filter = filter;
            this.processor = processor;
        }

        #region Public

        /// <summary>
        /// A null filter means Continue for every item; the process delegate is invoked without a
        /// null check.
        /// </summary>
        public ProcessorFilterResult Filter(T argument) => filter is null ? ProcessorFilterResult.Continue : filter(Context, argument);

        /// <summary>
        /// Reached only after CanProcess accepted the item and Context was updated for it.
        /// </summary>
        public void Process(T argument) => processor(Context, argument);

        #endregion

        #region Fields

        private readonly Func<IProcessorContext, T, ProcessorFilterResult> filter;
        private readonly Action<IProcessorContext, T> processor;

        #endregion
    }
}
