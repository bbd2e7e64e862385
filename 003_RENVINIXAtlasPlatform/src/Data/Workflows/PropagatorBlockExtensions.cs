/*
 * Attaches continuations to a dataflow block's completion task that log and report an abnormal
 * end. One reacts only to cancellation and the other only to faults. A faulted task is not
 * canceled, so at most one of the two fires for a block, and a block that completes normally
 * triggers neither.
 */
using System;
using System.Threading.Tasks.Dataflow;

using RENVINIX.Atlas.Api.Core.Diagnostics;

namespace RENVINIX.Atlas.Platform.Data.Workflows
{
    internal static class PropagatorBlockExtensions
    {
        public static void AddCancellationLogging<TIn, TOut>(this IPropagatorBlock<TIn, TOut> block, string blockName, Action cancellationAction, ILogger logger)
        {
            // With no completion task there is nothing to attach to, so no logging is set up.
            if (block.Completion == null)
            {
                return;
            }

            block.Completion.ContinueWith(task =>
                {
                    var isCanceled = task.IsCanceled;
                    if (!isCanceled)
                    {
                        return;
                    }

                    logger.Error($"{blockName} block cancelled");
                    cancellationAction();
                }
            );
        }

        public static void AddExceptionLogging<TIn, TOut>(this IPropagatorBlock<TIn, TOut> block, string blockName, Action<AggregateException> errorAction, ILogger logger)
        {
            if (block.Completion == null)
            {
                return;
            }

            block.Completion.ContinueWith(task =>
                {
                    var isFaulted = task.IsFaulted;
                    if (!isFaulted)
                    {
                        return;
                    }

                    if (task.Exception != null)
                    {
                        // Each inner exception is logged on its own, then the whole aggregate goes
                        // to errorAction once.
                        foreach (var exception in task.Exception.InnerExceptions)
                        {
                            logger.Error($"Error in {blockName} block", exception);
                        }
                    }

                    errorAction(task.Exception);
                }
            );
        }
    }
}
