/*
 * Binds four argument values to a four-parameter processor, capturing them at construction and
 * forwarding them in order on every Filter and Process call made through IWork.
 */
using System;

using RENVINIX.Atlas.Api.Work;

namespace RENVINIX.Atlas.Platform.Work.Processors
{
    internal sealed class FourArgumentWork<T1, T2, T3, T4> : WorkBase
    {
        /// <summary>
        /// The same processor goes to the base as IProcessor and is kept here with its typed
        /// signature.
        /// </summary>
        public FourArgumentWork(Guid workId, T1 argument1, T2 argument2, T3 argument3, T4 argument4, FourParameterProcessor<T1, T2, T3, T4> processor) : base(workId, processor)
        {
            Arguments = (argument1, argument2, argument3, argument4);
            this.processor = processor;
        }

        #region Public

        public (T1, T2, T3, T4) Arguments { get; }

        public override ProcessorFilterResult Filter() => processor.Filter(Arguments.Item1, Arguments.Item2, Arguments.Item3, Arguments.Item4);

        public override void Process() => processor.Process(Arguments.Item1, Arguments.Item2, Arguments.Item3, Arguments.Item4);

        #endregion

        #region Fields

        private readonly FourParameterProcessor<T1, T2, T3, T4> processor;

        #endregion
    }
}
