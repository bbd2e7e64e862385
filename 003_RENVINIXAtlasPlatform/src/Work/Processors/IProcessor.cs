namespace RENVINIX.Atlas.Platform.Work.Processors
{
    using System.Threading;
    using RENVINIX.Atlas.Api.Work;

    /// <summary>
    /// A processor covers a range of work indexes from FirstIndex to LastIndex.
    /// </summary>
    internal interface IProcessor
    {
        /// <summary>
        /// First index of processor
        /// </summary>
        int FirstIndex { get; }

        /// <summary>
        /// Last index of processor
        /// </summary>
        int LastIndex { get; }

        /// <summary>
        /// Processor options for work
        /// </summary>
        IProcessorOptions Options { get; }

        /// <summary>
        /// Checks if the processor is currently processing long running work, i.e List perspective data.
        /// </summary>
        bool IsLongRunningWorkInProgress { get; }

        /// <summary>
        /// Cancel all work in processor
        /// </summary>
        void Cancel(IWorkQueueInternal workQueue);

        /// <summary>
        /// Called when long running work has completed
        /// </summary>
        /// <param name="workQueue"></param>
        /// <param name="cancelled"></param>
        bool OnCompleteLongRunningWork(IWorkQueueInternal workQueue, bool cancelled);

        /// <summary>
        /// Process all work in the processor
        /// </summary>
        void Process(IWorkQueueInternal workQueue, IWork work, int workIndex, CancellationToken token);

        /// <summary>
        /// Reset processor indexes
        /// </summary>
        void ResetIndexes();

        /// <summary>
        /// Sets the index of the processor
        /// </summary>
        /// <param name="index"></param>
        void SetIndex(int index);
    }
}
