/*
 * Binds five argument values to a five-parameter processor so a queue can filter and run the item
 * through the argument-free IWork calls. The values are captured once, at construction, and passed
 * in the same order on every Filter and Process call.
 */
using System;

using RENVINIX.Atlas.Api.Work;

namespace RENVINIX.Atlas.Platform.Work.Processors
{
    internal sealed class FiveArgumentWork<T1, T2, T3, T4, T5> : WorkBase
    {
        public FiveArgumentWork(Guid workId, T1 argument1, T2 argument2, T3 argument3, T4 argument4, T5 argument5, FiveParameterProcessor<T1, T2, T3, T4, T5> processor) : base(workId, processor)
        {
            Arguments = (argument1, argument2, argument3, argument4, argument5);
            // Kept typed here; the base holds it only as IProcessor.
            this.processor = processor;
        }

        #region Public

        public (T1, T2, T3, T4, T5) Arguments { get; }

        public override ProcessorFilterResult Filter() => processor.Filter(Arguments.Item1, Arguments.Item2, Arguments.Item3, Arguments.Item4, Arguments.Item5);

        public override void Process() => processor.Process(Arguments.Item1, Arguments.Item2, Arguments.Item3, Arguments.Item4, Arguments.Item5);

        #endregion

        #region Fields

        private readonly FiveParameterProcessor<T1, T2, T3, T4, T5> processor;

        #endregion
    }
}
