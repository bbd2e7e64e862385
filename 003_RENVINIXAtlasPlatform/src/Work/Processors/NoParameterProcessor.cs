/*
 * Adapts a context-only filter delegate and process delegate to ProcessorBase, handing each
 * delegate the shared Context.
 */
using System;

using RENVINIX.Atlas.Api.Work;

namespace RENVINIX.Atlas.Platform.Work.Processors
{
    internal sealed class NoParameterProcessor : ProcessorBase
    {
        public NoParameterProcessor(Guid workId, IProcessorOptions options, Func<IProcessorContext, ProcessorFilterResult> filter, Action<IProcessorContext> processor, Action updater) : base(workId, options, updater)
        {
            this.filter = filter;
            this.processor = processor;
        }

        #region Public

        /// <summary>
        /// Without a filter every item continues; Process calls its delegate unchecked, so that
        /// delegate must be supplied.
        /// </summary>
        public ProcessorFilterResult Filter() => filter is null ? ProcessorFilterResult.Continue : filter(Context);

        /// <summary>
        /// Context holds the flags and token set for this item just before this call.
        /// </summary>
        public void Process() => processor(Context);

        #endregion

        #region Fields

        private readonly Func<IProcessorContext, ProcessorFilterResult> filter;
        private readonly Action<IProcessorContext> processor;

        #endregion
    }
}
