/*
 * Work item for a processor that takes no arguments. Filter and Process forward directly, and the
 * same processor is also registered with the base as the item's IProcessor.
 */
using System;

using RENVINIX.Atlas.Api.Work;

namespace RENVINIX.Atlas.Platform.Work.Processors
{
    internal sealed class NoArgumentWork : WorkBase
    {
        public NoArgumentWork(Guid workId, NoParameterProcessor processor) : base(workId, processor) => this.processor = processor;

        #region Public

        public override ProcessorFilterResult Filter() => processor.Filter();

        public override void Process() => processor.Process();

        #endregion

        #region Fields

        private readonly NoParameterProcessor processor;

        #endregion
    }
}
