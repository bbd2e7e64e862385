/*
 * Narrows the multi-queue base to a single queue: when the base's initialisation asks for queues,
 * this class creates one from the factory, exposes it as WorkQueue and adds it to the list that
 * the base processes on each update.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using RENVINIX.Atlas.Api.Core;
using RENVINIX.Atlas.Api.Work;

namespace RENVINIX.Atlas.Api.Presentation.ViewModels
{
    /// <summary>
    /// Represents a single <see cref="IWorkQueue"/>.
    /// </summary>
    public abstract class WorkQueueUpdateableViewModelBase : WorkQueuesUpdateableViewModelBase
    {
        protected WorkQueueUpdateableViewModelBase(IComponentResolver componentResolver, [CallerFilePath] string className = nameof(WorkQueueUpdateableViewModelBase)) :
            base(componentResolver, className)
        {
        }

        /// <summary>
        /// Gets the work queue.
        /// </summary>
        /// <value>
        /// The work queue.
        /// </value>
        protected IWorkQueue WorkQueue { get; set; }

        protected abstract void OnRegisterProcessors();

        protected override void OnRegisterWorkQueues(IWorkQueueFactory workQueueFactory, IList<IWorkQueue> workQueues)
        {
            WorkQueue = workQueueFactory.Create();
            workQueues.Add(WorkQueue);

            // Runs only after WorkQueue is assigned, so overrides can register their processors on
            // it.
            this.OnRegisterProcessors();
        }
    }
}
