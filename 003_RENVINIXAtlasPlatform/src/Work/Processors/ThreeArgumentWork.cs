/*
 * Binds three argument values to a three-parameter processor, capturing them once at construction
 * and forwarding them in order whenever Filter or Process is called through IWork.
 */
using System;

using RENVINIX.Atlas.Api.Work;

namespace RENVINIX.Atlas.Platform.Work.Processors
{
    internal sealed class ThreeArgumentWork<T1, T2, T3> : WorkBase
    {
        public ThreeArgumentWork(Guid workId, T1 argument1, T2 argument2, T3 argument3, ThreeParameterProcessor<T1, T2, T3> processor) : base(workId, processor)
        {
            Arguments = (argument1, argument2, argument3);
            // The processor is held typed here as well as passed to the base as IProcessor.
            this.processor = processor;
        }

        #region Public

        public (T1, T2, T3) Arguments { get; }

        public override ProcessorFilterResult Filter() => processor.Filter(Arguments.Item1, Arguments.Item2, Arguments.Item3);

        public override void Process() => processor.Process(Arguments.Item1, Arguments.Item2, Arguments.Item3);

        #endregion

        #region Fields

        private readonly ThreeParameterProcessor<T1, T2, T3> processor;

        #endregion
    }
}
