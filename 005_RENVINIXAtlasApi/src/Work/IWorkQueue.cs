/*
 * Declares the contract for a queue that registers a processor against a Guid work id and accepts
 * work for that id through Enqueue. Registration comes in four families: plain, task pool,
 * long-running and dispatcher. Each family is overloaded for zero to five typed arguments, and its
 * optional filter takes the same arguments as the processor and returns a ProcessorFilterResult.
 * The first three families also take an optional updater and either a ProcessingMode or an
 * IWorkThrottler. The dispatcher family takes only an optional throttler. Every family takes a
 * ConcurrencyMode, and the remaining members are Process, Cancel, LongRunningWorkCompleted, Resume
 * and the inherited pending-work count.
 */
using System;

namespace RENVINIX.Atlas.Api.Work
{
    /// <summary>
    /// Values are backed by int: FirstOnly and LastOnly take 1 and 2 by implicit increment, Gentle
    /// is fixed at 4 and Multiple at 6, so 3 and 5 have no name. Because First == FirstOnly and
    /// Last == LastOnly, .NET does not specify which of the two names Enum.ToString returns for 1
    /// or 2.
    /// </summary>
    public enum ProcessingMode : int
    {
        /// <summary>
        /// All is 0, so default(ProcessingMode) and an unset field of this type read as All.
        /// </summary>
        All = 0,
        /// <summary>
        /// Adding a member between FirstOnly and LastOnly without an explicit value would move
        /// LastOnly, and with it Last, to 3, changing every stored or compared int for them.
        /// </summary>
        FirstOnly,
        LastOnly,
        // Names other versions use: First and Last are FirstOnly and LastOnly.
        First = FirstOnly,
        /// <summary>
        /// Gentle and Multiple are pinned by explicit values, so they do not shift when implicit
        /// members above change. A switch cannot list an alias and its target as separate case
        /// labels, since both are the same constant.
        /// </summary>
        Gentle = 4,
        Last = LastOnly,
        Multiple = 6
    }

    /// <summary>
    /// Continue is 0, Delay 1 and Discard 2. Process equals Continue, and FilterOut and Skip both
    /// equal Discard, so a test for == Skip also matches a filter that returned Discard or
    /// FilterOut. Since Continue is 0, default(ProcessorFilterResult) reads as Continue.
    /// </summary>
    public enum ProcessorFilterResult : int
    {
        Continue = 0,
        /// <summary>
        /// Delay gets 1 implicitly, so inserting a member before it renumbers Delay, Discard and
        /// Discard's two aliases.
        /// </summary>
        Delay,
        Discard,
        // Names other versions use: Process is Continue, FilterOut and Skip are Discard.
        FilterOut = Discard,
        Process = Continue,
        Skip = Discard
    }

    /// <summary>
    /// Implicit numbering runs from Immediate at 0 to LongRunningWithManualCompletion at 3. Async
    /// is 0 and Dispatcher is 1. TaskPool and LongRunningPooled are 2, and LongRunning and Self are
    /// 3.
    /// </summary>
    public enum ProcessorType : int
    {
        Immediate = 0,
        LongRunningOnDispatcher,
        LongRunningOnTaskPool,
        /// <summary>
        /// The alias LongRunning equals this member (3), not LongRunningOnTaskPool (2).
        /// </summary>
        LongRunningWithManualCompletion,
        // Names other versions use, for the four above.
        Async = Immediate,
        Dispatcher = LongRunningOnDispatcher,
        LongRunning = LongRunningWithManualCompletion,
        LongRunningPooled = LongRunningOnTaskPool,
        Self = LongRunningWithManualCompletion,
        TaskPool = LongRunningOnTaskPool
    }

    /// <summary>
    /// UpdateLoop is 0, TaskPool 1 and Dispatcher 2, and the enum has no aliases. The numbers do
    /// not line up with ProcessorType: casting TimerExecutionContext.TaskPool (1) through int
    /// yields ProcessorType.LongRunningOnDispatcher.
    /// </summary>
    public enum TimerExecutionContext
    {
        UpdateLoop = 0,
        TaskPool,
        Dispatcher
    }

    /// <summary>
    /// IWorkQueue inherits this, so any IWorkQueue can be passed where only PendingWorkCount is
    /// read.
    /// </summary>
    public interface IWorkQueueStatistics
    {
        int PendingWorkCount { get; }
    }

    /// <summary>
    /// An implementation must supply 42 registration overloads (12 each for AddProcessor,
    /// AddTaskPoolProcessor and AddLongRunningProcessor, 6 for AddDispatcherProcessor) plus 6
    /// Enqueue overloads.
    /// </summary>
    public interface IWorkQueue : IWorkQueueStatistics
    {
        bool IsCancelled { get; }

        // add processors
        void AddProcessor(Guid workId, Action<IProcessorContext> processor, 
            Func<IProcessorContext, ProcessorFilterResult> filter = null,
            Action updater = null,
            ProcessingMode processingMode = ProcessingMode.All,
            ConcurrencyMode concurrencyMode = ConcurrencyMode.BlockedAndDelayed);
        /// <summary>
        /// Throttled overloads take an IWorkThrottler in place of ProcessingMode, and here it is
        /// required, so a two-argument call binds to the unthrottled overload. A bare null as the
        /// third positional argument fits both the filter and the throttler, so the call does not
        /// compile as ambiguous. Name the argument or cast it.
        /// </summary>
        void AddProcessor(Guid workId, Action<IProcessorContext> processor,
            IWorkThrottler workThrottler,
            Func<IProcessorContext, ProcessorFilterResult> filter = null,
            Action updater = null,
            ConcurrencyMode concurrencyMode = ConcurrencyMode.BlockedAndDelayed);
        /// <summary>
        /// T is inferred from the processor's delegate type, and the filter must use the same T.
        /// For example, an Action&lt;IProcessorContext, int&gt; processor needs a
        /// Func&lt;IProcessorContext, int, ProcessorFilterResult&gt; filter, and Enqueue&lt;int&gt;
        /// is the Enqueue overload of the same shape.
        /// </summary>
        void AddProcessor<T>(Guid workId, Action<IProcessorContext, T> processor, 
            Func<IProcessorContext, T, ProcessorFilterResult> filter = null,
            Action updater = null,
            ProcessingMode processingMode = ProcessingMode.All,
            ConcurrencyMode concurrencyMode = ConcurrencyMode.BlockedAndDelayed);
        void AddProcessor<T>(Guid workId, Action<IProcessorContext, T> processor,
            IWorkThrottler workThrottler,
            Func<IProcessorContext, T, ProcessorFilterResult> filter = null,
            Action updater = null,
            ConcurrencyMode concurrencyMode = ConcurrencyMode.BlockedAndDelayed);
        void AddProcessor<T1, T2>(Guid workId, Action<IProcessorContext, T1, T2> processor,
            Func<IProcessorContext, T1, T2, ProcessorFilterResult> filter = null,
            Action updater = null,
            ProcessingMode processingMode = ProcessingMode.All,
            ConcurrencyMode concurrencyMode = ConcurrencyMode.BlockedAndDelayed);
        void AddProcessor<T1, T2>(Guid workId, Action<IProcessorContext, T1, T2> processor,
            IWorkThrottler workThrottler,
            Func<IProcessorContext, T1, T2, ProcessorFilterResult> filter = null,
            Action updater = null,
            ConcurrencyMode concurrencyMode = ConcurrencyMode.BlockedAndDelayed);
        void AddProcessor<T1, T2, T3>(Guid workId, Action<IProcessorContext, T1, T2, T3> processor,
            Func<IProcessorContext, T1, T2, T3, ProcessorFilterResult> filter = null,
            Action updater = null,
            ProcessingMode processingMode = ProcessingMode.All,
            ConcurrencyMode concurrencyMode = ConcurrencyMode.BlockedAndDelayed);
        void AddProcessor<T1, T2, T3>(Guid workId, Action<IProcessorContext, T1, T2, T3> processor,
            IWorkThrottler workThrottler,
            Func<IProcessorContext, T1, T2, T3, ProcessorFilterResult> filter = null,
            Action updater = null,
            ConcurrencyMode concurrencyMode = ConcurrencyMode.BlockedAndDelayed);
        void AddProcessor<T1, T2, T3, T4>(Guid workId, Action<IProcessorContext, T1, T2, T3, T4> processor,
            Func<IProcessorContext, T1, T2, T3, T4, ProcessorFilterResult> filter = null,
            Action updater = null,
            ProcessingMode processingMode = ProcessingMode.All,
            ConcurrencyMode concurrencyMode = ConcurrencyMode.BlockedAndDelayed);
        void AddProcessor<T1, T2, T3, T4>(Guid workId, Action<IProcessorContext, T1, T2, T3, T4> processor,
            IWorkThrottler workThrottler,
            Func<IProcessorContext, T1, T2, T3, T4, ProcessorFilterResult> filter = null,
            Action updater = null,
            ConcurrencyMode concurrencyMode = ConcurrencyMode.BlockedAndDelayed);
        void AddProcessor<T1, T2, T3, T4, T5>(Guid workId, Action<IProcessorContext, T1, T2, T3, T4, T5> processor,
            Func<IProcessorContext, T1, T2, T3, T4, T5, ProcessorFilterResult> filter = null,
            Action updater = null,
            ProcessingMode processingMode = ProcessingMode.All,
            ConcurrencyMode concurrencyMode = ConcurrencyMode.BlockedAndDelayed);
        /// <summary>
        /// Five is the widest arity, so more values must be packed into one of these type
        /// parameters, such as a tuple or a class.
        /// </summary>
        void AddProcessor<T1, T2, T3, T4, T5>(Guid workId, Action<IProcessorContext, T1, T2, T3, T4, T5> processor,
            IWorkThrottler workThrottler,
            Func<IProcessorContext, T1, T2, T3, T4, T5, ProcessorFilterResult> filter = null,
            Action updater = null,
            ConcurrencyMode concurrencyMode = ConcurrencyMode.BlockedAndDelayed);


        /// <summary>
        /// This family defaults ProcessingMode to LastOnly (2) where AddProcessor defaults to All
        /// (0). A call that omits the mode therefore gets a different mode depending on which
        /// family it uses.
        /// </summary>
        void AddTaskPoolProcessor(Guid workId, Action<IProcessorContext> processor,
            Func<IProcessorContext, ProcessorFilterResult> filter = null,
            Action updater = null,
            ProcessingMode processingMode = ProcessingMode.LastOnly,
            ConcurrencyMode concurrencyMode = ConcurrencyMode.BlockedAndDelayed);
        void AddTaskPoolProcessor(Guid workId, Action<IProcessorContext> processor, 
            IWorkThrottler workThrottler,
            Func<IProcessorContext, ProcessorFilterResult> filter = null,
            Action updater = null,
            ConcurrencyMode concurrencyMode = ConcurrencyMode.BlockedAndDelayed);
        void AddTaskPoolProcessor<T>(Guid workId, Action<IProcessorContext, T> processor, 
            Func<IProcessorContext, T, ProcessorFilterResult> filter = null,
            Action updater = null,
            ProcessingMode processingMode = ProcessingMode.LastOnly,
            ConcurrencyMode concurrencyMode = ConcurrencyMode.BlockedAndDelayed);
        void AddTaskPoolProcessor<T>(Guid workId, Action<IProcessorContext, T> processor,
            IWorkThrottler workThrottler,
            Func<IProcessorContext, T, ProcessorFilterResult> filter = null,
            Action updater = null,
            ConcurrencyMode concurrencyMode = ConcurrencyMode.BlockedAndDelayed);
        void AddTaskPoolProcessor<T1, T2>(Guid workId, Action<IProcessorContext, T1, T2> processor, 
            Func<IProcessorContext, T1, T2, ProcessorFilterResult> filter = null,
            Action updater = null,
            ProcessingMode processingMode = ProcessingMode.LastOnly,
            ConcurrencyMode concurrencyMode = ConcurrencyMode.BlockedAndDelayed);
        void AddTaskPoolProcessor<T1, T2>(Guid workId, Action<IProcessorContext, T1, T2> processor,
            IWorkThrottler workThrottler,
            Func<IProcessorContext, T1, T2, ProcessorFilterResult> filter = null,
            Action updater = null,
            ConcurrencyMode concurrencyMode = ConcurrencyMode.BlockedAndDelayed);
        void AddTaskPoolProcessor<T1, T2, T3>(Guid workId, Action<IProcessorContext, T1, T2, T3> processor,
            Func<IProcessorContext, T1, T2, T3, ProcessorFilterResult> filter = null,
            Action updater = null,
            ProcessingMode processingMode = ProcessingMode.LastOnly,
            ConcurrencyMode concurrencyMode = ConcurrencyMode.BlockedAndDelayed);
        void AddTaskPoolProcessor<T1, T2, T3>(Guid workId, Action<IProcessorContext, T1, T2, T3> processor,
            IWorkThrottler workThrottler,
            Func<IProcessorContext, T1, T2, T3, ProcessorFilterResult> filter = null,
            Action updater = null,
            ConcurrencyMode concurrencyMode = ConcurrencyMode.BlockedAndDelayed);
        void AddTaskPoolProcessor<T1, T2, T3, T4>(Guid workId, Action<IProcessorContext, T1, T2, T3, T4> processor, 
            Func<IProcessorContext, T1, T2, T3, T4, ProcessorFilterResult> filter = null,
            Action updater = null,
            ProcessingMode processingMode = ProcessingMode.LastOnly,
            ConcurrencyMode concurrencyMode = ConcurrencyMode.BlockedAndDelayed);
        void AddTaskPoolProcessor<T1, T2, T3, T4>(Guid workId, Action<IProcessorContext, T1, T2, T3, T4> processor,
            IWorkThrottler workThrottler,
            Func<IProcessorContext, T1, T2, T3, T4, ProcessorFilterResult> filter = null,
            Action updater = null,
            ConcurrencyMode concurrencyMode = ConcurrencyMode.BlockedAndDelayed);
        void AddTaskPoolProcessor<T1, T2, T3, T4, T5>(Guid workId, Action<IProcessorContext, T1, T2, T3, T4, T5> processor,
            Func<IProcessorContext, T1, T2, T3, T4, T5, ProcessorFilterResult> filter = null,
            Action updater = null,
            ProcessingMode processingMode = ProcessingMode.LastOnly,
            ConcurrencyMode concurrencyMode = ConcurrencyMode.BlockedAndDelayed);
        void AddTaskPoolProcessor<T1, T2, T3, T4, T5>(Guid workId, Action<IProcessorContext, T1, T2, T3, T4, T5> processor,
            IWorkThrottler workThrottler,
            Func<IProcessorContext, T1, T2, T3, T4, T5, ProcessorFilterResult> filter = null,
            Action updater = null,
            ConcurrencyMode concurrencyMode = ConcurrencyMode.BlockedAndDelayed);


        /// <summary>
        /// Like the task pool family, these default ProcessingMode to LastOnly; otherwise the
        /// signatures match AddProcessor in shape.
        /// </summary>
        void AddLongRunningProcessor(Guid workId, Action<IProcessorContext> processor,
            Func<IProcessorContext, ProcessorFilterResult> filter = null,
            Action updater = null,
            ProcessingMode processingMode = ProcessingMode.LastOnly,
            ConcurrencyMode concurrencyMode = ConcurrencyMode.BlockedAndDelayed);
        void AddLongRunningProcessor(Guid workId, Action<IProcessorContext> processor, 
            IWorkThrottler workThrottler,
            Func<IProcessorContext, ProcessorFilterResult> filter = null,
            Action updater = null,
            ConcurrencyMode concurrencyMode = ConcurrencyMode.BlockedAndDelayed);
        void AddLongRunningProcessor<T>(Guid workId, Action<IProcessorContext, T> processor, 
            Func<IProcessorContext, T, ProcessorFilterResult> filter = null,
            Action updater = null,
            ProcessingMode processingMode = ProcessingMode.LastOnly,
            ConcurrencyMode concurrencyMode = ConcurrencyMode.BlockedAndDelayed);
        void AddLongRunningProcessor<T>(Guid workId, Action<IProcessorContext, T> processor,
            IWorkThrottler workThrottler,
            Func<IProcessorContext, T, ProcessorFilterResult> filter = null,
            Action updater = null,
            ConcurrencyMode concurrencyMode = ConcurrencyMode.BlockedAndDelayed);
        void AddLongRunningProcessor<T1, T2>(Guid workId, Action<IProcessorContext, T1, T2> processor, 
            Func<IProcessorContext, T1, T2, ProcessorFilterResult> filter = null,
            Action updater = null,
            ProcessingMode processingMode = ProcessingMode.LastOnly,
            ConcurrencyMode concurrencyMode = ConcurrencyMode.BlockedAndDelayed);
        void AddLongRunningProcessor<T1, T2>(Guid workId, Action<IProcessorContext, T1, T2> processor,
            IWorkThrottler workThrottler,
            Func<IProcessorContext, T1, T2, ProcessorFilterResult> filter = null,
            Action updater = null,
            ConcurrencyMode concurrencyMode = ConcurrencyMode.BlockedAndDelayed);
        void AddLongRunningProcessor<T1, T2, T3>(Guid workId, Action<IProcessorContext, T1, T2, T3> processor,
            Func<IProcessorContext, T1, T2, T3, ProcessorFilterResult> filter = null,
            Action updater = null,
            ProcessingMode processingMode = ProcessingMode.LastOnly,
            ConcurrencyMode concurrencyMode = ConcurrencyMode.BlockedAndDelayed);
        void AddLongRunningProcessor<T1, T2, T3>(Guid workId, Action<IProcessorContext, T1, T2, T3> processor,
            IWorkThrottler workThrottler,
            Func<IProcessorContext, T1, T2, T3, ProcessorFilterResult> filter = null,
            Action updater = null,
            ConcurrencyMode concurrencyMode = ConcurrencyMode.BlockedAndDelayed);
        void AddLongRunningProcessor<T1, T2, T3, T4>(Guid workId, Action<IProcessorContext, T1, T2, T3, T4> processor, 
            Func<IProcessorContext, T1, T2, T3, T4, ProcessorFilterResult> filter = null,
            Action updater = null,
            ProcessingMode processingMode = ProcessingMode.LastOnly,
            ConcurrencyMode concurrencyMode = ConcurrencyMode.BlockedAndDelayed);
        void AddLongRunningProcessor<T1, T2, T3, T4>(Guid workId, Action<IProcessorContext, T1, T2, T3, T4> processor,
            IWorkThrottler workThrottler,
            Func<IProcessorContext, T1, T2, T3, T4, ProcessorFilterResult> filter = null,
            Action updater = null,
            ConcurrencyMode concurrencyMode = ConcurrencyMode.BlockedAndDelayed);
        void AddLongRunningProcessor<T1, T2, T3, T4, T5>(Guid workId, Action<IProcessorContext, T1, T2, T3, T4, T5> processor,
            Func<IProcessorContext, T1, T2, T3, T4, T5, ProcessorFilterResult> filter = null,
            Action updater = null,
            ProcessingMode processingMode = ProcessingMode.LastOnly,
            ConcurrencyMode concurrencyMode = ConcurrencyMode.BlockedAndDelayed);
        void AddLongRunningProcessor<T1, T2, T3, T4, T5>(Guid workId, Action<IProcessorContext, T1, T2, T3, T4, T5> processor,
            IWorkThrottler workThrottler,
            Func<IProcessorContext, T1, T2, T3, T4, T5, ProcessorFilterResult> filter = null,
            Action updater = null,
            ConcurrencyMode concurrencyMode = ConcurrencyMode.BlockedAndDelayed);

        /// <summary>
        /// There is no updater or ProcessingMode here, and the throttler defaults to null, so one
        /// overload per arity serves throttled and unthrottled calls alike. A filter passed
        /// positionally must follow a value, such as null, in the throttler position.
        /// </summary>
        void AddDispatcherProcessor(Guid workId, Action<IProcessorContext> processor, 
            IWorkThrottler workThrottler = null,
            Func<IProcessorContext, ProcessorFilterResult> filter = null,
            ConcurrencyMode concurrencyMode = ConcurrencyMode.BlockedAndDelayed);
        void AddDispatcherProcessor<T>(Guid workId, Action<IProcessorContext, T> processor, 
            IWorkThrottler workThrottler = null,
            Func<IProcessorContext, T, ProcessorFilterResult> filter = null,
            ConcurrencyMode concurrencyMode = ConcurrencyMode.BlockedAndDelayed);
        void AddDispatcherProcessor<T1, T2>(Guid workId, Action<IProcessorContext, T1, T2> processor, 
            IWorkThrottler workThrottler = null,
            Func<IProcessorContext, T1, T2, ProcessorFilterResult> filter = null,
            ConcurrencyMode concurrencyMode = ConcurrencyMode.BlockedAndDelayed);
        void AddDispatcherProcessor<T1, T2, T3>(Guid workId, Action<IProcessorContext, T1, T2, T3> processor, 
            IWorkThrottler workThrottler = null,
            Func<IProcessorContext, T1, T2, T3, ProcessorFilterResult> filter = null,
            ConcurrencyMode concurrencyMode = ConcurrencyMode.BlockedAndDelayed);
        void AddDispatcherProcessor<T1, T2, T3, T4>(Guid workId, Action<IProcessorContext, T1, T2, T3, T4> processor, 
            IWorkThrottler workThrottler = null,
            Func<IProcessorContext, T1, T2, T3, T4, ProcessorFilterResult> filter = null,
            ConcurrencyMode concurrencyMode = ConcurrencyMode.BlockedAndDelayed);
        void AddDispatcherProcessor<T1, T2, T3, T4, T5>(Guid workId, Action<IProcessorContext, T1, T2, T3, T4, T5> processor, 
            IWorkThrottler workThrottler = null,
            Func<IProcessorContext, T1, T2, T3, T4, T5, ProcessorFilterResult> filter = null,
            ConcurrencyMode concurrencyMode = ConcurrencyMode.BlockedAndDelayed);

        // add work
        void Enqueue(Guid workId);
        /// <summary>
        /// Type arguments are inferred from the values passed: Enqueue(id, 5) calls
        /// Enqueue&lt;int&gt; and Enqueue(id, 5L) calls Enqueue&lt;long&gt;, whatever T the
        /// processor for that id was registered with.
        /// </summary>
        void Enqueue<T>(Guid workId, T argument);
        void Enqueue<T1, T2>(Guid workId, T1 argument1, T2 argument2);
        void Enqueue<T1, T2, T3>(Guid workId, T1 argument1, T2 argument2, T3 argument3);
        void Enqueue<T1, T2, T3, T4>(Guid workId, T1 argument1, T2 argument2, T3 argument3, T4 argument4);
        /// <summary>
        /// The work id is a runtime Guid, so the compiler cannot check an Enqueue call's arity or
        /// types against the processor registered for that id.
        /// </summary>
        void Enqueue<T1, T2, T3, T4, T5>(Guid workId, T1 argument1, T2 argument2, T3 argument3, T4 argument4, T5 argument5);

        // execution
        void Process();
        /// <summary>
        /// waitForCancellation defaults to true, so Cancel() with no argument asks for the waiting
        /// form; false must be passed explicitly.
        /// </summary>
        void Cancel(bool waitForCancellation = true);

        // long running work controls
        void LongRunningWorkCompleted(Guid workId);

        // process control
        void Resume();
    }
}
