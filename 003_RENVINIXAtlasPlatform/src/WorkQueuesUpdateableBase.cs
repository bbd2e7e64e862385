/*
 * Runs the work queues a derived class registers from the shared update loop. InitialiseUpdateable
 * has the subclass fill the queue list through OnRegisterWorkQueues, then registers with or leaves
 * the loop according to ShouldUpdate. Each tick processes every queue in list order and then calls
 * OnUpdate. Until InitialiseUpdateable runs, ShouldUpdate only stores its value, and disposal
 * unregisters from the loop.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Core.System;
using RENVINIX.Atlas.Api.Work;

namespace RENVINIX.Atlas.Platform
{
    /// <summary>
    /// The platform-side counterpart of WorkQueuesUpdateableViewModelBase: work queues registered
    /// once by OnRegisterWorkQueues are processed on every update loop tick while ShouldUpdate is
    /// true.
    /// </summary>
    internal abstract class WorkQueuesUpdateableBase : DisposableBase, IUpdateable
    {
        /// <summary>
        /// The name given to the update loop on registration. A derived constructor that omits the
        /// argument gets the compiler-supplied path of its own source file; only an explicit null
        /// falls back to the runtime type's name.
        /// </summary>
        private readonly string className;
        private readonly IUpdateLoop updateLoop;
        private readonly IWorkQueueFactory workQueueFactory;
        /// <summary>
        /// Filled by OnRegisterWorkQueues; Update and CancelWorkQueues walk it in the order the
        /// subclass added the queues.
        /// </summary>
        private readonly IList<IWorkQueue> workQueues = new List<IWorkQueue>();
        private bool isInitialised;
        private bool shouldUpdate;

        protected WorkQueuesUpdateableBase(IComponentResolver componentResolver,
            [CallerFilePath] string className = nameof(WorkQueuesUpdateableBase))
        {
            this.className = className ?? GetType().Name;
            this.updateLoop = componentResolver.Resolve<IUpdateLoop>();
            this.workQueueFactory = componentResolver.Resolve<IWorkQueueFactory>();
        }

        public bool ShouldUpdate
        {
            get => shouldUpdate;
            set
            {
                // An unchanged value returns at once, so this setter never asks the loop to
                // register an instance twice in a row; before initialisation only the field
                // changes.
                if (shouldUpdate == value)
                {
                    return;
                }

                shouldUpdate = value;

                if (isInitialised)
                {
                    ApplyShouldUpdate();
                }
            }
        }

        void IUpdateable.Update(TimeSpan elapsedTime)
        {
            foreach (var workQueue in this.workQueues)
            {
                workQueue.Process();
            }

            OnUpdate(elapsedTime);
        }

        public void CancelWorkQueues(bool waitForCancellation = true)
        {
            foreach (var workQueue in this.workQueues)
            {
                workQueue.Cancel(waitForCancellation);
            }
        }

        /// <summary>
        /// Registers the work queues, then joins or leaves the update loop as shouldUpdate says.
        /// </summary>
        protected void InitialiseUpdateable(bool shouldUpdate)
        {
            OnRegisterWorkQueues(this.workQueueFactory, this.workQueues);
            // Overrides any value given to ShouldUpdate earlier, and the queues already exist
            // before the loop can first call Update.
            this.shouldUpdate = shouldUpdate;
            isInitialised = true;
            ApplyShouldUpdate();
        }

        protected abstract void OnRegisterWorkQueues(IWorkQueueFactory workQueueFactory, IList<IWorkQueue> workQueues);

        protected override void OnDisposeManagedResources()
        {
            this.updateLoop.Unregister(this);
        }

        protected virtual void OnUpdate(TimeSpan elapsedTime)
        {
        }

        private void ApplyShouldUpdate()
        {
            if (shouldUpdate)
            {
                this.updateLoop.Register(this, this.className);
            }
            else
            {
                this.updateLoop.Unregister(this);
            }
        }
    }
}
