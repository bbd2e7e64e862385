using RENVINIX.Atlas.Api.Core;
using RENVINIX.Atlas.Api.Work;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace RENVINIX.Atlas.Api.Presentation.ViewModels
{
    /// <summary>
    /// Handles work queues for a given view model
    /// </summary>
    public abstract class WorkQueuesUpdateableViewModelBase : DisplayViewModelBase, IUpdateable
    {
        private readonly IUpdateLoop updateLoop;
        private readonly IWorkQueueFactory workQueueFactory;
        /// <summary>
        /// Filled once by OnRegisterWorkQueues during initialisation, then processed on every tick
        /// and cancelled together.
        /// </summary>
        private readonly IList<IWorkQueue> workQueues = new List<IWorkQueue>();

        protected WorkQueuesUpdateableViewModelBase(IComponentResolver componentResolver,
            [CallerFilePath] string className = nameof(WorkQueuesUpdateableViewModelBase))
            : base(componentResolver, className)
        {
            this.updateLoop = componentResolver.Resolve<IUpdateLoop>();
            this.workQueueFactory = componentResolver.Resolve<IWorkQueueFactory>();
        }

        /// <summary>
        /// Handles the work queue processing
        /// </summary>
        /// <param name="elapsedTime">The elapsed time.</param>
        void IUpdateable.Update(TimeSpan elapsedTime)
        {
            // Every tick processes the queues in registration order before OnUpdate, with no
            // throttling.
            foreach (var workQueue in this.workQueues)
            {
                workQueue.Process();
            }

            OnUpdate(elapsedTime);
        }

        /// <summary>
        /// Requests that the current worksession cancel its operations.
        /// </summary>
        /// <param name="waitForCancellation">pauses the current thread until such time that IsRunning is false.</param>
        public void CancelWorkQueues(bool waitForCancellation = true)
        {
            foreach (var workQueue in this.workQueues)
            {
                // With waitForCancellation true, each queue's wait completes before the next queue
                // is cancelled.
                workQueue.Cancel(waitForCancellation);
            }
        }
        /// <summary>
        /// Notifies the should retrieve data changed.
        /// </summary>
        protected override void NotifyShouldRetrieveDataChanged()
        {
            base.NotifyShouldRetrieveDataChanged();

            if (ShouldRetrieveData)
            {
                // Registered only while ShouldRetrieveData is true, so queues are processed only
                // then.
                this.updateLoop.Register(this, this.Title);
            }
            else
            {
                this.updateLoop.Unregister(this);
            }
        }

        /// <summary>
        /// Called when [dispose managed resources].
        /// </summary>
        protected override void OnDisposeManagedResources()
        {
            // Unregisters whatever the state of ShouldRetrieveData, before the base disposes
            // anything.
            this.updateLoop.Unregister(this);
            base.OnDisposeManagedResources();
        }

        /// <summary>
        /// Called when work queues have been registered
        /// </summary>
        /// <param name="workQueueFactory">The work queue factory.</param>
        /// <param name="workQueues">The work queues.</param>
        protected abstract void OnRegisterWorkQueues(IWorkQueueFactory workQueueFactory, IList<IWorkQueue> workQueues);

        protected override void OnInitialised()
        {
            // Queues are registered before base initialisation, so they already exist when the
            // base OnInitialised runs.
            this.OnRegisterWorkQueues(this.workQueueFactory, this.workQueues);

            base.OnInitialised();
        }

        /// <summary>
        /// Called when [update].
        /// </summary>
        /// <param name="elapsedTime">The elapsed time.</param>
        protected virtual void OnUpdate(TimeSpan elapsedTime)
        {
            // optional override
        }
    }
}
