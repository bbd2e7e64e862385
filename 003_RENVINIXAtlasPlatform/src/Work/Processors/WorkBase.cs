/*
 * Abstract work item that pairs an id with its processor; subclasses carry the arguments and
 * forward Filter and Process to a typed processor.
 */
using System;

using RENVINIX.Atlas.Api.Work;

namespace RENVINIX.Atlas.Platform.Work.Processors
{
    internal abstract class WorkBase : IWork
    {
        public abstract void Process();

        public abstract ProcessorFilterResult Filter();

        #region Public

        public Guid Id { get; }

        public IProcessor Processor { get; }

        #endregion

        #region Protected

        /// <summary>
        /// The id is also what the queue's resume check compares while the queue is cancelled.
        /// </summary>
        protected WorkBase(Guid workId, IProcessor processor)
        {
            Id = workId;
            Processor = processor;
        }

        #endregion
    }
}
