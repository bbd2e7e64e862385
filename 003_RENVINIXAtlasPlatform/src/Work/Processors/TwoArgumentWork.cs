/*
 * Binds two argument values to a two-parameter processor and forwards them in order on every
 * Filter and Process call; the values never change after construction.
 */
using System;

using RENVINIX.Atlas.Api.Work;

namespace RENVINIX.Atlas.Platform.Work.Processors
{
    internal sealed class TwoArgumentWork<T1, T2> : WorkBase
    {
        public TwoArgumentWork(Guid workId, T1 argument1, T2 argument2, TwoParameterProcessor<T1, T2> processor) : base(workId, processor)
        {
            Arguments = (argument1, argument2);
            // Kept typed; the base stores it as IProcessor.
            this.processor = processor;
        }

        #region Public

        public (T1, T2) Arguments { get; }

        public override ProcessorFilterResult Filter() => processor.Filter(Arguments.Item1, Arguments.Item2);

        public override void Process() => processor.Process(Arguments.Item1, Arguments.Item2);

        #endregion

        #region Fields

        private readonly TwoParameterProcessor<T1, T2> processor;

        #endregion
    }
}
