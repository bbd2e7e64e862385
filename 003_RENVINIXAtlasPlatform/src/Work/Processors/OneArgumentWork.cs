/*
 * Holds a single argument for a one-parameter processor and passes it on each Filter and Process
 * call; the argument is fixed at construction.
 */
using System;

using RENVINIX.Atlas.Api.Work;

namespace RENVINIX.Atlas.Platform.Work.Processors
{
    internal sealed class OneArgumentWork<T> : WorkBase
    {
        public OneArgumentWork(Guid workId, T argument, OneParameterProcessor<T> processor) : base(workId, processor)
        {
            Argument = argument;
            // Kept typed here, as the base stores it only as IProcessor.
            this.processor = processor;
        }

        #region Public

        public T Argument { get; }

        public override ProcessorFilterResult Filter() => processor.Filter(Argument);

        public override void Process() => processor.Process(Argument);

        #endregion

        #region Fields

        private readonly OneParameterProcessor<T> processor;

        #endregion
    }
}
