/*
 * Routes Guid-keyed work items to registered processors and runs them in passes driven by Process.
 * Each registration wraps a delegate in a processor object whose class matches its argument count,
 * and whose options carry the processor type, processing mode, concurrency mode and optional
 * throttler. Enqueue checks that class and adds the work to a concurrent queue. Process moves
 * requeued work and then new work into an in-progress list and hands each item to its processor
 * with a running index. It repeats over requeued work only while reported long-running completions
 * keep lowering the outstanding count. Cancel and Resume travel through the same queue as two
 * built-in work items.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Threading;
using RENVINIX.Atlas.Api.Presentation;
using RENVINIX.Atlas.Api.Work;
using RENVINIX.Atlas.Platform.Properties;
using RENVINIX.Atlas.Platform.Work.Processors;

namespace RENVINIX.Atlas.Platform.Work
{
  /// <summary>
  /// Keeps the processor registry, three work collections and a set of flags. Process is the only
  /// member that enumerates the in-progress list and swaps the two lists, and it refuses to run
  /// twice at once unless a cancel is under way.
  /// </summary>
  internal sealed class WorkQueue : IWorkQueueInternal
  {
    /// <summary>
    /// Initial capacity for the registry and both work lists; they grow past it as needed.
    /// </summary>
    private const int DefaultCapacity          = 16;
    /// <summary>
    /// Upper bound for the spin in Cancel; the spin gives up after this many milliseconds even if
    /// the queue never reports cancelled.
    /// </summary>
    private const int WaitForCancellationTimeoutMs = 5000; // 5 seconds

    /// <summary>
    /// Created once when the type initializes, so every WorkQueue in the process uses the same two
    /// ids, and each instance registers its own cancel and resume handlers under them in its
    /// constructor.
    /// </summary>
    private static readonly Guid CancelWorkId = System.Guid.NewGuid();
    private static readonly Guid ResumeWorkId = System.Guid.NewGuid();

    private readonly ManualResetEventSlim cancellationEvent = new ManualResetEventSlim();
    /// <summary>
    /// Filled by OnLongRunningWorkCompleted and drained inside Process, where each successful
    /// completion lowers inProgressWorkCount.
    /// </summary>
    private readonly ConcurrentQueue<IProcessor> completedProcessors = new ConcurrentQueue<IProcessor>();
    /// <summary>
    /// At most one processor per work id, because every AddProcessor variant rejects an id already
    /// present.
    /// </summary>
    private readonly Dictionary<Guid, IProcessor> processors = new Dictionary<Guid, IProcessor>(DefaultCapacity);
    /// <summary>
    /// New work from the Enqueue overloads waits here until a FlipQueues call with includeNewWork
    /// set, which happens only at the start of Process.
    /// </summary>
    private readonly ConcurrentQueue<IWork> queuedWork = new ConcurrentQueue<IWork>();

    /// <summary>
    /// Not readonly because HandleResumeWork replaces it. A cancelled source cannot be reset, so
    /// each resume needs a fresh one.
    /// </summary>
    private CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();
    /// <summary>
    /// Raised by OnLongRunningWorkStarted and lowered in Process for each completion that
    /// OnCompleteLongRunningWork accepts. A value above zero drives IsLongRunningWorkInProgress and
    /// delays the cancelled state.
    /// </summary>
    private long inProgressWorkCount;
    /// <summary>
    /// isCancelled marks a finished cancel. isProcessing guards Process against re-entry.
    /// isCancelling is set by Cancel and cleared when IsCancelled becomes true, and it turns a
    /// re-entrant Process call from an exception into a silent return.
    /// </summary>
    private Event isCancelled;
    private Event isProcessing;
    private Event isCancelling;
    [NotNull]
    private List<(IProcessor, IWork)> workInProgress = new List<(IProcessor, IWork)>(DefaultCapacity);
    [NotNull]
    private List<(IProcessor, IWork)> workToReprocess = new List<(IProcessor, IWork)>(DefaultCapacity);

    /// <summary>
    /// Registers the cancel and resume handlers as Async processors before any caller can add
    /// processors, so those two ids are already taken in the registry.
    /// </summary>
    public WorkQueue(IDispatcherSchedulerProvider schedulerProvider)
    {
      DispatcherSchedulerProvider = schedulerProvider;
      AddProcessor(CancelWorkId, ProcessorType.Async, HandleCancelWork);
      AddProcessor(ResumeWorkId, ProcessorType.Async, HandleResumeWork);
    }

    /// <summary>
    /// Exposed for callers of the queue; the queue itself never reads it.
    /// </summary>
    public IDispatcherSchedulerProvider DispatcherSchedulerProvider { get; }

    public bool IsCancelled
    {
      // Reads the event rather than a plain bool, so the state set by HandleCancelWork or Process
      // is what Cancel's spin observes.
      get => isCancelled.IsSet();
      private set
      {
        // Setting true also clears isCancelling. After that, a nested Process call throws again
        // instead of returning quietly. Setting false leaves isCancelling as it is.
        isCancelled.Update(value);
        if (value)
        {
          isCancelling.Reset();
        }
      }
    }

    /// <summary>
    /// Counts only work started through OnLongRunningWorkStarted and not yet matched by an accepted
    /// completion in Process.
    /// </summary>
    public bool IsLongRunningWorkInProgress => inProgressWorkCount > 0;

    /// <summary>
    /// Gets the number of pending work items that must be processed.
    /// </summary>
    public int PendingWorkCount => workToReprocess.Count + queuedWork.Count;
    /// <summary>
    /// The dispatcher overloads all fix the processing mode to Multiple and pass no updater. Only
    /// the throttler, filter and concurrency mode come from the caller.
    /// </summary>
    public void AddDispatcherProcessor(Guid workId, Action<IProcessorContext> processor,
      IWorkThrottler workThrottler,
      Func<IProcessorContext, ProcessorFilterResult> filter, ConcurrencyMode concurrencyMode)
    {
      AddProcessor(workId, ProcessorType.Dispatcher, processor, workThrottler, filter, processingMode: ProcessingMode.Multiple, concurrencyMode: concurrencyMode);
    }

    public void AddDispatcherProcessor<T>(Guid workId, Action<IProcessorContext, T> processor,
      IWorkThrottler workThrottler,
      Func<IProcessorContext, T, ProcessorFilterResult> filter, ConcurrencyMode concurrencyMode)
    {
      AddProcessor(workId, ProcessorType.Dispatcher, processor, workThrottler, filter, processingMode: ProcessingMode.Multiple, concurrencyMode: concurrencyMode);
    }

    public void AddDispatcherProcessor<T1, T2>(Guid workId, Action<IProcessorContext, T1, T2> processor,
      IWorkThrottler workThrottler,
      Func<IProcessorContext, T1, T2, ProcessorFilterResult> filter, ConcurrencyMode concurrencyMode)
    {
      AddProcessor(workId, ProcessorType.Dispatcher, processor, workThrottler, filter, processingMode: ProcessingMode.Multiple, concurrencyMode: concurrencyMode);
    }

    public void AddDispatcherProcessor<T1, T2, T3>(Guid workId, Action<IProcessorContext, T1, T2, T3> processor,
      IWorkThrottler workThrottler,
      Func<IProcessorContext, T1, T2, T3, ProcessorFilterResult> filter, ConcurrencyMode concurrencyMode)
    {
      AddProcessor(workId, ProcessorType.Dispatcher, processor, workThrottler, filter, processingMode: ProcessingMode.Multiple, concurrencyMode: concurrencyMode);
    }

    public void AddDispatcherProcessor<T1, T2, T3, T4>(Guid workId, Action<IProcessorContext, T1, T2, T3, T4> processor,
      IWorkThrottler workThrottler,
      Func<IProcessorContext, T1, T2, T3, T4, ProcessorFilterResult> filter, ConcurrencyMode concurrencyMode)
    {
      AddProcessor(workId, ProcessorType.Dispatcher, processor, workThrottler, filter, processingMode: ProcessingMode.Multiple, concurrencyMode: concurrencyMode);
    }

    public void AddDispatcherProcessor<T1, T2, T3, T4, T5>(Guid workId, Action<IProcessorContext, T1, T2, T3, T4, T5> processor,
      IWorkThrottler workThrottler,
      Func<IProcessorContext, T1, T2, T3, T4, T5, ProcessorFilterResult> filter, ConcurrencyMode concurrencyMode)
    {
      AddProcessor(workId, ProcessorType.Dispatcher, processor, workThrottler, filter, processingMode: ProcessingMode.Multiple, concurrencyMode: concurrencyMode);
    }

    /// <summary>
    /// Each arity has two long-running overloads. Without a throttler the caller picks the
    /// processing mode. With a throttler the mode is forced to Multiple. The same split holds for
    /// the Async and task-pool families below.
    /// </summary>
    public void AddLongRunningProcessor(Guid workId, Action<IProcessorContext> processor,
      Func<IProcessorContext, ProcessorFilterResult> filter, Action updater, ProcessingMode processingMode, ConcurrencyMode concurrencyMode)
    {
      AddProcessor(workId, ProcessorType.LongRunning, processor, filter: filter, updater: updater, processingMode: processingMode, concurrencyMode: concurrencyMode);
    }

    public void AddLongRunningProcessor(Guid workId, Action<IProcessorContext> processor, IWorkThrottler workThrottler,
      Func<IProcessorContext, ProcessorFilterResult> filter, Action updater, ConcurrencyMode concurrencyMode)
    {
      AddProcessor(workId, ProcessorType.LongRunning, processor, workThrottler, filter, updater, processingMode: ProcessingMode.Multiple, concurrencyMode: concurrencyMode);
    }

    public void AddLongRunningProcessor<T>(Guid workId, Action<IProcessorContext, T> processor,
      Func<IProcessorContext, T, ProcessorFilterResult> filter, Action updater, ProcessingMode processingMode, ConcurrencyMode concurrencyMode)
    {
      AddProcessor(workId, ProcessorType.LongRunning, processor, filter: filter, updater: updater, processingMode: processingMode, concurrencyMode: concurrencyMode);
    }

    public void AddLongRunningProcessor<T>(Guid workId, Action<IProcessorContext, T> processor, IWorkThrottler workThrottler,
      Func<IProcessorContext, T, ProcessorFilterResult> filter, Action updater, ConcurrencyMode concurrencyMode)
    {
      AddProcessor(workId, ProcessorType.LongRunning, processor, workThrottler, filter, updater, processingMode: ProcessingMode.Multiple, concurrencyMode: concurrencyMode);
    }

    public void AddLongRunningProcessor<T1, T2>(Guid workId, Action<IProcessorContext, T1, T2> processor,
      Func<IProcessorContext, T1, T2, ProcessorFilterResult> filter, Action updater, ProcessingMode processingMode, ConcurrencyMode concurrencyMode)
    {
      AddProcessor(workId, ProcessorType.LongRunning, processor, filter: filter, updater: updater, processingMode: processingMode, concurrencyMode: concurrencyMode);
    }

    public void AddLongRunningProcessor<T1, T2>(Guid workId, Action<IProcessorContext, T1, T2> processor, IWorkThrottler workThrottler,
      Func<IProcessorContext, T1, T2, ProcessorFilterResult> filter, Action updater, ConcurrencyMode concurrencyMode)
    {
      AddProcessor(workId, ProcessorType.LongRunning, processor, workThrottler, filter, updater, processingMode: ProcessingMode.Multiple, concurrencyMode: concurrencyMode);
    }

    public void AddLongRunningProcessor<T1, T2, T3>(Guid workId, Action<IProcessorContext, T1, T2, T3> processor,
      Func<IProcessorContext, T1, T2, T3, ProcessorFilterResult> filter, Action updater, ProcessingMode processingMode, ConcurrencyMode concurrencyMode)
    {
      AddProcessor(workId, ProcessorType.LongRunning, processor, filter: filter, updater: updater, processingMode: processingMode, concurrencyMode: concurrencyMode);
    }

    public void AddLongRunningProcessor<T1, T2, T3>(Guid workId, Action<IProcessorContext, T1, T2, T3> processor, IWorkThrottler workThrottler,
      Func<IProcessorContext, T1, T2, T3, ProcessorFilterResult> filter, Action updater, ConcurrencyMode concurrencyMode)
    {
      AddProcessor(workId, ProcessorType.LongRunning, processor, workThrottler, filter, updater, processingMode: ProcessingMode.Multiple, concurrencyMode: concurrencyMode);
    }

    public void AddLongRunningProcessor<T1, T2, T3, T4>(Guid workId, Action<IProcessorContext, T1, T2, T3, T4> processor,
      Func<IProcessorContext, T1, T2, T3, T4, ProcessorFilterResult> filter, Action updater, ProcessingMode processingMode, ConcurrencyMode concurrencyMode)
    {
      AddProcessor(workId, ProcessorType.LongRunning, processor, filter: filter, updater: updater, processingMode:processingMode, concurrencyMode: concurrencyMode);
    }

    public void AddLongRunningProcessor<T1, T2, T3, T4>(Guid workId, Action<IProcessorContext, T1, T2, T3, T4> processor,
      IWorkThrottler workThrottler, Func<IProcessorContext, T1, T2, T3, T4, ProcessorFilterResult> filter, Action updater, ConcurrencyMode concurrencyMode)
    {
      AddProcessor(workId, ProcessorType.LongRunning, processor, workThrottler, filter, updater, processingMode: ProcessingMode.Multiple, concurrencyMode: concurrencyMode);
    }

    public void AddLongRunningProcessor<T1, T2, T3, T4, T5>(Guid workId, Action<IProcessorContext, T1, T2, T3, T4, T5> processor,
      Func<IProcessorContext, T1, T2, T3, T4, T5, ProcessorFilterResult> filter, Action updater, ProcessingMode processingMode, ConcurrencyMode concurrencyMode)
    {
      AddProcessor(workId, ProcessorType.LongRunning, processor, filter: filter, updater: updater, processingMode: processingMode, concurrencyMode: concurrencyMode);
    }

    public void AddLongRunningProcessor<T1, T2, T3, T4, T5>(Guid workId, Action<IProcessorContext, T1, T2, T3, T4, T5> processor,
      IWorkThrottler workThrottler, Func<IProcessorContext, T1, T2, T3, T4, T5, ProcessorFilterResult> filter, Action updater, ConcurrencyMode concurrencyMode)
    {
      AddProcessor(workId, ProcessorType.LongRunning, processor, workThrottler, filter, updater, processingMode: ProcessingMode.Multiple, concurrencyMode: concurrencyMode);
    }

    /// <summary>
    /// These overloads register with ProcessorType.Async, the type the built-in cancel and resume
    /// handlers also use.
    /// </summary>
    public void AddProcessor(Guid workId, Action<IProcessorContext> processor,
      Func<IProcessorContext, ProcessorFilterResult> filter, Action updater, ProcessingMode processingMode, ConcurrencyMode concurrencyMode)
    {
      AddProcessor(workId, ProcessorType.Async, processor, filter: filter, updater: updater, processingMode: processingMode, concurrencyMode: concurrencyMode);
    }

    public void AddProcessor(Guid workId, Action<IProcessorContext> processor, IWorkThrottler workThrottler,
      Func<IProcessorContext, ProcessorFilterResult> filter, Action updater, ConcurrencyMode concurrencyMode)
    {
      AddProcessor(workId, ProcessorType.Async, processor, workThrottler, filter, updater, processingMode: ProcessingMode.Multiple, concurrencyMode: concurrencyMode);
    }

    public void AddProcessor<T>(Guid workId, Action<IProcessorContext, T> processor,
      Func<IProcessorContext, T, ProcessorFilterResult> filter, Action updater, ProcessingMode processingMode, ConcurrencyMode concurrencyMode)
    {
      AddProcessor(workId, ProcessorType.Async, processor, filter: filter, updater: updater, processingMode: processingMode, concurrencyMode: concurrencyMode);
    }

    public void AddProcessor<T>(Guid workId, Action<IProcessorContext, T> processor, IWorkThrottler workThrottler,
      Func<IProcessorContext, T, ProcessorFilterResult> filter, Action updater, ConcurrencyMode concurrencyMode)
    {
      AddProcessor(workId, ProcessorType.Async, processor, workThrottler, filter, updater, processingMode: ProcessingMode.Multiple, concurrencyMode: concurrencyMode);
    }

    public void AddProcessor<T1, T2>(Guid workId, Action<IProcessorContext, T1, T2> processor,
      Func<IProcessorContext, T1, T2, ProcessorFilterResult> filter, Action updater, ProcessingMode processingMode, ConcurrencyMode concurrencyMode)
    {
      AddProcessor(workId, ProcessorType.Async, processor, filter: filter, updater: updater, processingMode: processingMode, concurrencyMode: concurrencyMode);
    }

    public void AddProcessor<T1, T2>(Guid workId, Action<IProcessorContext, T1, T2> processor, IWorkThrottler workThrottler,
      Func<IProcessorContext, T1, T2, ProcessorFilterResult> filter, Action updater, ConcurrencyMode concurrencyMode)
    {
      AddProcessor(workId, ProcessorType.Async, processor, workThrottler, filter, updater, processingMode: ProcessingMode.Multiple, concurrencyMode: concurrencyMode);
    }

    public void AddProcessor<T1, T2, T3>(Guid workId, Action<IProcessorContext, T1, T2, T3> processor,
      Func<IProcessorContext, T1, T2, T3, ProcessorFilterResult> filter, Action updater, ProcessingMode processingMode, ConcurrencyMode concurrencyMode)
    {
      AddProcessor(workId, ProcessorType.Async, processor, filter: filter, updater: updater, processingMode: processingMode, concurrencyMode: concurrencyMode);
    }

    public void AddProcessor<T1, T2, T3>(Guid workId, Action<IProcessorContext, T1, T2, T3> processor, IWorkThrottler workThrottler,
      Func<IProcessorContext, T1, T2, T3, ProcessorFilterResult> filter, Action updater, ConcurrencyMode concurrencyMode)
    {
      AddProcessor(workId, ProcessorType.Async, processor, workThrottler, filter, updater, processingMode: ProcessingMode.Multiple, concurrencyMode: concurrencyMode);
    }

    public void AddProcessor<T1, T2, T3, T4>(Guid workId, Action<IProcessorContext, T1, T2, T3, T4> processor,
      Func<IProcessorContext, T1, T2, T3, T4, ProcessorFilterResult> filter, Action updater, ProcessingMode processingMode, ConcurrencyMode concurrencyMode)
    {
      AddProcessor(workId, ProcessorType.Async, processor, filter: filter, updater: updater, processingMode: processingMode, concurrencyMode: concurrencyMode);
    }

    public void AddProcessor<T1, T2, T3, T4>(Guid workId, Action<IProcessorContext, T1, T2, T3, T4> processor,
      IWorkThrottler workThrottler, Func<IProcessorContext, T1, T2, T3, T4, ProcessorFilterResult> filter, Action updater, ConcurrencyMode concurrencyMode)
    {
      AddProcessor(workId, ProcessorType.Async, processor, workThrottler, filter, updater, processingMode: ProcessingMode.Multiple, concurrencyMode: concurrencyMode);
    }

    public void AddProcessor<T1, T2, T3, T4, T5>(Guid workId, Action<IProcessorContext, T1, T2, T3, T4, T5> processor,
      Func<IProcessorContext, T1, T2, T3, T4, T5, ProcessorFilterResult> filter, Action updater, ProcessingMode processingMode, ConcurrencyMode concurrencyMode)
    {
      AddProcessor(workId, ProcessorType.Async, processor, filter: filter, updater: updater, processingMode: processingMode, concurrencyMode: concurrencyMode);
    }

    public void AddProcessor<T1, T2, T3, T4, T5>(Guid workId, Action<IProcessorContext, T1, T2, T3, T4, T5> processor,
      IWorkThrottler workThrottler, Func<IProcessorContext, T1, T2, T3, T4, T5, ProcessorFilterResult> filter, Action updater, ConcurrencyMode concurrencyMode)
    {
      AddProcessor(workId, ProcessorType.Async, processor, workThrottler, filter, updater, processingMode: ProcessingMode.Multiple, concurrencyMode: concurrencyMode);
    }

    /// <summary>
    /// Registers with ProcessorType.LongRunningPooled. LongRunningWorkCompleted rejects this type,
    /// so completions for these processors must come through OnLongRunningWorkCompleted with the
    /// processor object.
    /// </summary>
    public void AddTaskPoolProcessor(Guid workId, Action<IProcessorContext> processor,
      Func<IProcessorContext, ProcessorFilterResult> filter, Action updater, ProcessingMode processingMode, ConcurrencyMode concurrencyMode)
    {
      AddProcessor(workId, ProcessorType.LongRunningPooled, processor, filter: filter, updater: updater, processingMode: processingMode, concurrencyMode: concurrencyMode);
    }

    public void AddTaskPoolProcessor(Guid workId, Action<IProcessorContext> processor, IWorkThrottler workThrottler,
      Func<IProcessorContext, ProcessorFilterResult> filter, Action updater, ConcurrencyMode concurrencyMode)
    {
      AddProcessor(workId, ProcessorType.LongRunningPooled, processor, workThrottler, filter, updater, processingMode: ProcessingMode.Multiple, concurrencyMode: concurrencyMode);
    }

    public void AddTaskPoolProcessor<T>(Guid workId, Action<IProcessorContext, T> processor,
      Func<IProcessorContext, T, ProcessorFilterResult> filter, Action updater, ProcessingMode processingMode, ConcurrencyMode concurrencyMode)
    {
      AddProcessor(workId, ProcessorType.LongRunningPooled, processor, filter: filter, updater: updater, processingMode: processingMode, concurrencyMode: concurrencyMode);
    }

    public void AddTaskPoolProcessor<T>(Guid workId, Action<IProcessorContext, T> processor, IWorkThrottler workThrottler,
      Func<IProcessorContext, T, ProcessorFilterResult> filter, Action updater, ConcurrencyMode concurrencyMode)
    {
      AddProcessor(workId, ProcessorType.LongRunningPooled, processor, workThrottler, filter, updater, processingMode: ProcessingMode.Multiple, concurrencyMode: concurrencyMode);
    }

    public void AddTaskPoolProcessor<T1, T2>(Guid workId, Action<IProcessorContext, T1, T2> processor,
      Func<IProcessorContext, T1, T2, ProcessorFilterResult> filter, Action updater, ProcessingMode processingMode, ConcurrencyMode concurrencyMode)
    {
      AddProcessor(workId, ProcessorType.LongRunningPooled, processor, filter: filter, updater: updater, processingMode: processingMode, concurrencyMode: concurrencyMode);
    }

    public void AddTaskPoolProcessor<T1, T2>(Guid workId, Action<IProcessorContext, T1, T2> processor, IWorkThrottler workThrottler,
      Func<IProcessorContext, T1, T2, ProcessorFilterResult> filter, Action updater, ConcurrencyMode concurrencyMode)
    {
      AddProcessor(workId, ProcessorType.LongRunningPooled, processor, workThrottler, filter, updater, processingMode: ProcessingMode.Multiple, concurrencyMode: concurrencyMode);
    }

    public void AddTaskPoolProcessor<T1, T2, T3>(Guid workId, Action<IProcessorContext, T1, T2, T3> processor,
      Func<IProcessorContext, T1, T2, T3, ProcessorFilterResult> filter, Action updater, ProcessingMode processingMode, ConcurrencyMode concurrencyMode)
    {
      AddProcessor(workId, ProcessorType.LongRunningPooled, processor, filter: filter, updater: updater, processingMode: processingMode, concurrencyMode: concurrencyMode);
    }

    public void AddTaskPoolProcessor<T1, T2, T3>(Guid workId, Action<IProcessorContext, T1, T2, T3> processor, IWorkThrottler workThrottler,
      Func<IProcessorContext, T1, T2, T3, ProcessorFilterResult> filter, Action updater, ConcurrencyMode concurrencyMode)
    {
      AddProcessor(workId, ProcessorType.LongRunningPooled, processor, workThrottler, filter, updater, processingMode: ProcessingMode.Multiple, concurrencyMode: concurrencyMode);
    }

    public void AddTaskPoolProcessor<T1, T2, T3, T4>(Guid workId, Action<IProcessorContext, T1, T2, T3, T4> processor,
      Func<IProcessorContext, T1, T2, T3, T4, ProcessorFilterResult> filter, Action updater, ProcessingMode processingMode, ConcurrencyMode concurrencyMode)
    {
      AddProcessor(workId, ProcessorType.LongRunningPooled, processor, filter: filter, updater: updater, processingMode: processingMode, concurrencyMode: concurrencyMode);
    }

    public void AddTaskPoolProcessor<T1, T2, T3, T4>(Guid workId, Action<IProcessorContext, T1, T2, T3, T4> processor,
      IWorkThrottler workThrottler, Func<IProcessorContext, T1, T2, T3, T4, ProcessorFilterResult> filter, Action updater, ConcurrencyMode concurrencyMode)
    {
      AddProcessor(workId, ProcessorType.LongRunningPooled, processor, workThrottler, filter, updater, processingMode: ProcessingMode.Multiple, concurrencyMode: concurrencyMode);
    }

    public void AddTaskPoolProcessor<T1, T2, T3, T4, T5>(Guid workId, Action<IProcessorContext, T1, T2, T3, T4, T5> processor,
      Func<IProcessorContext, T1, T2, T3, T4, T5, ProcessorFilterResult> filter, Action updater, ProcessingMode processingMode, ConcurrencyMode concurrencyMode)
    {
      AddProcessor(workId, ProcessorType.LongRunningPooled, processor, filter: filter, updater: updater, processingMode: processingMode, concurrencyMode: concurrencyMode);
    }

    public void AddTaskPoolProcessor<T1, T2, T3, T4, T5>(Guid workId, Action<IProcessorContext, T1, T2, T3, T4, T5> processor,
      IWorkThrottler workThrottler, Func<IProcessorContext, T1, T2, T3, T4, T5, ProcessorFilterResult> filter, Action updater, ConcurrencyMode concurrencyMode)
    {
      AddProcessor(workId, ProcessorType.LongRunningPooled, processor, workThrottler, filter, updater, processingMode: ProcessingMode.Multiple, concurrencyMode: concurrencyMode);
    }

    /// <summary>
    /// The order matters: isCancelling is set before Process runs, so a Cancel made from inside a
    /// running pass returns from Process instead of throwing.
    /// </summary>
    public void Cancel(bool waitForCancellation)
    {
      isCancelling.Set();
      // Goes through the ordinary queue, so the cancel runs only when a pass flips new work in. If
      // Process is already on the stack, the outer loop only re-flips requeued items, and the
      // cancel item waits for the next Process call.
      Enqueue(CancelWorkId);
      Process();
      if (waitForCancellation)
      {
        // The SpinUntil result is ignored. Cancel returns after about 5000 ms at most, whether or
        // not IsCancelled became true. Without waitForCancellation it returns as soon as the local
        // Process call ends.
        SpinWait.SpinUntil(() => IsCancelled, WaitForCancellationTimeoutMs);
      }
    }

    /// <summary>
    /// Each Enqueue overload resolves and type-checks the processor now, so an unknown or
    /// mismatched id throws at the call site rather than during Process.
    /// </summary>
    public void Enqueue(Guid workId)
    {
      var processor = FindProcessorForWork<NoParameterProcessor>(workId);
      
      queuedWork.Enqueue(new NoArgumentWork(workId, processor));
    }

    /// <summary>
    /// Type arguments are usually inferred from the arguments, so Enqueue(id, 5) looks for
    /// OneParameterProcessor&lt;int&gt;. A processor registered with AddProcessor&lt;long&gt; then
    /// fails the check in FindProcessorForWork.
    /// </summary>
    public void Enqueue<T>(Guid workId, T argument)
    {
      var processor = FindProcessorForWork<OneParameterProcessor<T>>(workId);

      queuedWork.Enqueue(new OneArgumentWork<T>(workId, argument, processor));
    }

    public void Enqueue<T1, T2>(Guid workId, T1 argument1, T2 argument2)
    {
      var processor = FindProcessorForWork<TwoParameterProcessor<T1, T2>>(workId);

      queuedWork.Enqueue(new TwoArgumentWork<T1, T2>(workId, argument1, argument2, processor));
    }

    public void Enqueue<T1, T2, T3>(Guid workId, T1 argument1, T2 argument2, T3 argument3)
    {
      var processor = FindProcessorForWork<ThreeParameterProcessor<T1, T2, T3>>(workId);

      queuedWork.Enqueue(new ThreeArgumentWork<T1, T2, T3>(workId, argument1, argument2, argument3,
        processor));
    }

    public void Enqueue<T1, T2, T3, T4>(Guid workId, T1 argument1, T2 argument2, T3 argument3, T4 argument4)
    {
      var processor = FindProcessorForWork<FourParameterProcessor<T1, T2, T3, T4>>(workId);

      queuedWork.Enqueue(new FourArgumentWork<T1, T2, T3, T4>(workId, argument1, argument2, argument3, argument4,
        processor));
    }

    public void Enqueue<T1, T2, T3, T4, T5>(Guid workId, T1 argument1, T2 argument2, T3 argument3, T4 argument4,
      T5 argument5)
    {
      var processor = FindProcessorForWork<FiveParameterProcessor<T1, T2, T3, T4, T5>>(workId);

      queuedWork.Enqueue(new FiveArgumentWork<T1, T2, T3, T4, T5>(workId, argument1, argument2, argument3, argument4, argument5,
        processor));
    }

    /// <summary>
    /// Checks by id that the processor exists and was registered as ProcessorType.LongRunning.
    /// Dispatcher, Async and LongRunningPooled processors all throw here before anything is queued.
    /// </summary>
    public void LongRunningWorkCompleted(Guid workId)
    {
      if (!processors.TryGetValue(workId, out var processor))
      {
        throw new ArgumentException(PlatformResources.WorkQueueProcessorNotFound, nameof(workId));
      }

      if (processor.Options.ProcessorType != ProcessorType.LongRunning)
      {
        throw new ArgumentException(PlatformResources.WorkQueueProcessorNotLongRunning, nameof(workId));
      }

      // Only records the completion. inProgressWorkCount changes later, when Process drains
      // completedProcessors.
      OnLongRunningWorkCompleted(processor);
    }

    /// <summary>
    /// Runs on the caller's thread. Each pass calls Process on every in-progress item, then
    /// consumes long-running completions, then decides whether requeued work gets another pass.
    /// </summary>
    public void Process()
    {
      // A false result means another Process call already holds the flag, either on this stack or
      // elsewhere.
      if (!isProcessing.SetOnlyIfNotSet())
      {
        // This is probably ok because if cancelling we don't care we are coming back in here recursively. But to check just in case.
        if (!isCancelling.IsSet())
        {
          throw new InvalidOperationException("Attempting to process work queue that is already being processed.");
        }

        // During a cancel, the nested call does nothing and leaves all queued work to the outer or
        // a later pass.
        return;
      }

      // The finally block releases isProcessing even when a processor or FlipQueues throws, so the
      // next Process call is not rejected.
      try
      {
        // Swap requeued items in the queue.
        FlipQueues();

        // The loop runs at least once with whatever the initial flip produced, including an empty
        // list, so pending completions are still drained when nothing is queued.
        do
        {
          // Queue up work that needs to be processed in the dispatcher and long running. All processors are expected to complete their work eventually.
          var index = 0;
          // Uses the current list object. Requeue calls from inside processor.Process go to
          // workToReprocess, which is a different list after the flip.
          foreach (var tuple in workInProgress)
          {
            var processor = tuple.Item1;
            var work = tuple.Item2;
            // The index passed here counts from zero in list order, the same order in which
            // FlipQueues assigned SetIndex, so the two numbers match for each item.
            processor.Process(this, work, index++, cancellationTokenSource.Token);
          }

          // Snapshot taken after the processors ran, so it already includes long-running work they
          // started in this pass. Only completions consumed below can make the later comparison
          // differ.
          var outstandingWorkCount = inProgressWorkCount;

          // Check for long running work that has completed.
          while (completedProcessors.TryDequeue(out var completedProcessor))
          {
            // Only completions that the processor accepts lower the count. A false return leaves
            // it unchanged, and if every completion returns false, the loop ends at the break
            // below.
            if (completedProcessor.OnCompleteLongRunningWork(this, cancellationTokenSource.IsCancellationRequested))
            {
              inProgressWorkCount--;
            }
          }

          // If nothing is in progress and we are supposed to cancel, then do it now.
          if (!IsLongRunningWorkInProgress && cancellationTokenSource.IsCancellationRequested)
          {
            // Completes a cancel that HandleCancelWork deferred while long-running work was
            // outstanding. The count must reach zero and the token must already be cancelled.
            IsCancelled = true;
          }

          // Nothing has been done since last time round so there is nothing to be done here.
          if (inProgressWorkCount == outstandingWorkCount)
          {
            // Example: the snapshot is 2 and one accepted completion drops the count to 1, so the
            // loop continues. With no accepted completions the count stays 2 and the loop stops
            // here, leaving any requeued items for the next Process call.
            break;
          }

          // Passes false, so only requeued items get another pass. Work enqueued meanwhile stays
          // in queuedWork until the next Process call.
          FlipQueues(false);
        } while (workInProgress.Count > 0);
      }
      finally
      {
        // Does not clear workToReprocess. Items left there are counted by PendingWorkCount and
        // flipped in first on the next call.
        isProcessing.Reset();
      }
    }

    /// <summary>
    /// Only queues the resume item, so nothing changes until a later Process pass reaches it.
    /// HandleResumeWork ignores it unless the queue is cancelled.
    /// </summary>
    public void Resume()
    {
      Enqueue(ResumeWorkId);
    }
    
    /// <summary>
    /// The resume id is private and static, so this comparison is the only way code outside the
    /// class can recognise the built-in resume item.
    /// </summary>
    public bool IsResumeProcessor(Guid workId)
    {
      return workId == ResumeWorkId;
    }

    /// <summary>
    /// Rejects a processor that does not report long-running work in progress. Otherwise it only
    /// queues the processor on a concurrent queue, and the count is adjusted inside Process.
    /// </summary>
    public void OnLongRunningWorkCompleted(IProcessor processor)
    {
      if (!processor.IsLongRunningWorkInProgress)
      {
        throw new ArgumentException(PlatformResources.WorkQueueNoLongRunningWorkWasInProgress, nameof(processor));
      }
      completedProcessors.Enqueue(processor);
    }

    /// <summary>
    /// Called when the processor starts long running work.
    /// </summary>
    public void OnLongRunningWorkStarted()
    {
      // Paired with the decrement in Process. Every start must be matched by one accepted
      // completion, or IsLongRunningWorkInProgress stays true and a deferred cancel never
      // completes.
      inProgressWorkCount++;
    }

    /// <summary>
    /// Requeued work runs later in the same Process call only if a completion changes the count.
    /// Otherwise it runs at the start of the next call, ahead of newly queued work.
    /// </summary>
    public void Requeue(IProcessor processor, IWork work)
    {
      workToReprocess.Add((processor, work));
    }

    /// <summary>
    /// Each private AddProcessor validates the delegate, then refuses a second registration for the
    /// same id. The filter, updater and throttler may be null, and the mode parameters fall back to
    /// their enum defaults.
    /// </summary>
    private void AddProcessor(Guid workId, ProcessorType processorType, Action<IProcessorContext> processor,
      IWorkThrottler workThrottler = null, Func<IProcessorContext, ProcessorFilterResult> filter = null, Action updater = null, ProcessingMode processingMode = default, ConcurrencyMode concurrencyMode = default)
    {
      if (processor == null)
      {
        throw new ArgumentNullException(nameof(processor), PlatformResources.WorkQueueProcessorCannotBeNull);
      }

      if (processors.ContainsKey(workId))
      {
        throw new ArgumentException(PlatformResources.WorkQueueProcessorAlreadyRegistered, nameof(workId));
      }

      // The concrete class chosen here, NoParameterProcessor, is what FindProcessorForWork later
      // requires for the no-argument Enqueue overload.
      processors[workId] = new NoParameterProcessor(workId, new ProcessorOptions(processorType, processingMode, concurrencyMode, workThrottler), filter, processor, updater);
    }

    private void AddProcessor<T>(Guid workId, ProcessorType processorType, Action<IProcessorContext, T> processor,
      IWorkThrottler workThrottler = null, Func<IProcessorContext, T, ProcessorFilterResult> filter = null, Action updater = null, ProcessingMode processingMode = default, ConcurrencyMode concurrencyMode = default)
    {
      if (processor == null)
      {
        throw new ArgumentNullException(nameof(processor), PlatformResources.WorkQueueProcessorCannotBeNull);
      }

      if (processors.ContainsKey(workId))
      {
        throw new ArgumentException(PlatformResources.WorkQueueProcessorAlreadyRegistered, nameof(workId));
      }

      processors[workId] = new OneParameterProcessor<T>(workId, new ProcessorOptions(processorType, processingMode, concurrencyMode, workThrottler), filter, processor, updater);
    }

    private void AddProcessor<T1, T2>(Guid workId, ProcessorType processorType, Action<IProcessorContext, T1, T2> processor,
      IWorkThrottler workThrottler = null,
      Func<IProcessorContext, T1, T2, ProcessorFilterResult> filter = null, Action updater = null, ProcessingMode processingMode = default, ConcurrencyMode concurrencyMode = default)
    {
      if (processor == null)
      {
        throw new ArgumentNullException(nameof(processor), PlatformResources.WorkQueueProcessorCannotBeNull);
      }

      if (processors.ContainsKey(workId))
      {
        throw new ArgumentException(PlatformResources.WorkQueueProcessorAlreadyRegistered, nameof(workId));
      }

      processors[workId] = new TwoParameterProcessor<T1, T2>(workId, new ProcessorOptions(processorType, processingMode, concurrencyMode, workThrottler), filter, processor, updater);
    }

    private void AddProcessor<T1, T2, T3>(Guid workId, ProcessorType processorType, Action<IProcessorContext, T1, T2, T3> processor,
      IWorkThrottler workThrottler = null,
      Func<IProcessorContext, T1, T2, T3, ProcessorFilterResult> filter = null, Action updater = null, ProcessingMode processingMode = default, ConcurrencyMode concurrencyMode = default)
    {
      if (processor == null)
      {
        throw new ArgumentNullException(nameof(processor), PlatformResources.WorkQueueProcessorCannotBeNull);
      }

      if (processors.ContainsKey(workId))
      {
        throw new ArgumentException(PlatformResources.WorkQueueProcessorAlreadyRegistered, nameof(workId));
      }

      processors[workId] = new ThreeParameterProcessor<T1, T2, T3>(workId, new ProcessorOptions(processorType, processingMode, concurrencyMode, workThrottler), filter, processor, updater);
    }

    private void AddProcessor<T1, T2, T3, T4>(Guid workId, ProcessorType processorType, Action<IProcessorContext, T1, T2, T3, T4> processor,
      IWorkThrottler workThrottler = null,
      Func<IProcessorContext, T1, T2, T3, T4, ProcessorFilterResult> filter = null, Action updater = null, ProcessingMode processingMode = default, ConcurrencyMode concurrencyMode = default)
    {
      if (processor == null)
      {
        throw new ArgumentNullException(nameof(processor), PlatformResources.WorkQueueProcessorCannotBeNull);
      }

      if (processors.ContainsKey(workId))
      {
        throw new ArgumentException(PlatformResources.WorkQueueProcessorAlreadyRegistered, nameof(workId));
      }

      processors[workId] = new FourParameterProcessor<T1, T2, T3, T4>(workId, new ProcessorOptions(processorType, processingMode, concurrencyMode, workThrottler), filter, processor, updater);
    }

    private void AddProcessor<T1, T2, T3, T4, T5>(Guid workId, ProcessorType processorType, Action<IProcessorContext, T1, T2, T3, T4, T5> processor,
      IWorkThrottler workThrottler = null,
      Func<IProcessorContext, T1, T2, T3, T4, T5, ProcessorFilterResult> filter = null, Action updater = null, ProcessingMode processingMode = default, ConcurrencyMode concurrencyMode = default)
    {
      if (processor == null)
      {
        throw new ArgumentNullException(nameof(processor), PlatformResources.WorkQueueProcessorCannotBeNull);
      }

      if (processors.ContainsKey(workId))
      {
        throw new ArgumentException(PlatformResources.WorkQueueProcessorAlreadyRegistered, nameof(workId));
      }

      processors[workId] = new FiveParameterProcessor<T1, T2, T3, T4, T5>(workId, new ProcessorOptions(processorType, processingMode, concurrencyMode, workThrottler), filter, processor, updater);
    }

    /// <summary>
    /// Used by every Enqueue overload. A missing id and a processor of another class raise
    /// ArgumentException with different messages.
    /// </summary>
    private T FindProcessorForWork<T>(Guid workId)
      where T : class, IProcessor
    {
      if (!processors.TryGetValue(workId, out var processor))
      {
        throw new ArgumentException(PlatformResources.WorkQueueProcessorNotFound, nameof(workId));
      }

      // A plain type test, so a processor registered with AddProcessor<int, string> matches only
      // Enqueue<int, string>. Other arities or type arguments fail here.
      if (!(processor is T oneParameterProcessor))
      {
        throw new ArgumentException(PlatformResources.WorkQueueProcessorNotCompatible, nameof(workId));
      }

      return oneParameterProcessor;
    }

    /// <summary>
    /// The initial call in Process passes the default true and appends new work. Calls inside the
    /// loop pass false and only bring back requeued items.
    /// </summary>
    private void FlipQueues(bool includeNewWork = true)
    {
      // Update the existing processor context to clear it, preventing memory leaks via exposed workers.
      // We cannot assume we will use the context from the tuple, since we are in cancellation and this hasn't been updated.
      if (workInProgress.Count > 0)
      {
        // The clear and the reset run before the swap, so the cleared list becomes workToReprocess
        // and starts the next round empty. Indexes are reset on every registered processor, not
        // only on those that had items.
        workInProgress.Clear();
        foreach (var processor in processors.Values)
        {
          processor.ResetIndexes();
        }
      }

      // Flip the queue so we don't add to the one we are working on.
      ObjectExtensions.Swap(ref workInProgress, ref workToReprocess);

      // Update the index on all processors
      var index = 0;
      // Example: two requeued items get indexes 0 and 1, and three new items drained below
      // continue with 2, 3 and 4.
      foreach (var tuple in workInProgress)
      {
        tuple.Item1.SetIndex(index++);
      }

      if (includeNewWork)
      {
        // Drains whatever the concurrent queue holds during the loop. Items added by other threads
        // while it runs may land in this pass or the next.
        while (queuedWork.TryDequeue(out var work))
        {
          var processor = work.Processor;

          processor.SetIndex(index++);
          workInProgress.Add((processor, work));
        }
      }
    }

    /// <summary>
    /// Runs as the built-in cancel item's processor during a Process pass.
    /// </summary>
    private void HandleCancelWork(IProcessorContext context)
    {
      // With no long-running work outstanding, cancelling just marks the queue cancelled. The
      // token is not touched, and processors are not told.
      if (!IsLongRunningWorkInProgress)
      {
        // Cancel immediately, as there is no long running work in progress.
        IsCancelled = true;
        return;
      }
      
      // Cancels the token first, so that Process calls and completions that follow observe
      // IsCancellationRequested. Then every registered processor gets Cancel, including the
      // built-in cancel and resume ones. IsCancelled is set later in Process, once the count falls
      // to zero.
      cancellationTokenSource.Cancel();
      foreach (var processor in processors.Values)
      {
        processor.Cancel(this);
      }
    }

    /// <summary>
    /// Runs as the built-in resume item's processor. A resume that arrives while the queue is not
    /// cancelled, including during a deferred cancel, does nothing.
    /// </summary>
    private void HandleResumeWork(IProcessorContext context)
    {
      if (!IsCancelled)
      {
        return;
      }
      // Swaps in an uncancelled source, so the next Process pass hands processors a live token.
      // The earlier source stays cancelled for anyone still holding its token.
      cancellationTokenSource = new CancellationTokenSource();
      cancellationEvent.Reset();
      // Clears only isCancelled, because the setter resets isCancelling only when the value is
      // true.
      IsCancelled = false;
    }
  }
}
