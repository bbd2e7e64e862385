namespace RENVINIX.Atlas.Platform.Work.Processors
{
    using System;
    using RENVINIX.Atlas.Api.Work;

    /// <summary>
    /// Each work item carries its processor and can be filtered before it is processed.
    /// </summary>
    internal interface IWork
    {
        /// <summary>
        /// Unique identifier of the work
        /// </summary>
        Guid Id { get; }

        /// <summary>
        /// Processor for the work
        /// </summary>
        IProcessor Processor { get; }

        /// <summary>
        /// Filter the work
        /// </summary>
        ProcessorFilterResult Filter();

        /// <summary>
        /// Process the work
        /// </summary>
        void Process();
    }
}
