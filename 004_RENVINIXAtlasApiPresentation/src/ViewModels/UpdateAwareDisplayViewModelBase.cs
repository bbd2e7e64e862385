using RENVINIX.Atlas.Api.Core;
using RENVINIX.Atlas.Api.Core.Signals;
using System;
using System.Runtime.CompilerServices;
using static RENVINIX.Atlas.Api.Presentation.CommonDisplayProperties.DisplayPropertyOptions;
using RENVINIX.Atlas.Api.Presentation.Extensions;

namespace RENVINIX.Atlas.Api.Presentation.ViewModels
{
    /// <summary>
    /// defines a DisplayViewModelBase that will update on the UIUpdateLoop
    /// </summary>
    public abstract class UpdateAwareDisplayViewModelBase : DisplayViewModelBase, IUpdateable
    {
        #region Fields

        private readonly IUpdateLoop updateLoop;

        /// <summary>
        /// Queued actions run only inside Update, one tick of the update loop at a time, and only
        /// while registered with the loop.
        /// </summary>
        private readonly SignalQueue signalQueue;

        // this value represents the maximum items to process per batch process.
        private const int NewSignalsCount = 16;

        // this object is reused and overwritten each time we have a new set of events
        private readonly ISignal[] newSignals = new ISignal[NewSignalsCount];

        /// <summary>
        /// targetElapsedTime is the period between OnUpdate calls. timeSinceLastUpdate accumulates
        /// tick time toward it, carrying any remainder.
        /// </summary>
        private TimeSpan targetElapsedTime;
        private TimeSpan timeSinceLastUpdate;
        #endregion


        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="UpdateAwareDisplayViewModelBase"/> class.
        /// </summary>
        /// <param name="componentResolver">The component resolver.</param>
        /// <param name="className">The class name.</param>
        protected UpdateAwareDisplayViewModelBase(IComponentResolver componentResolver, [CallerFilePath] string className = nameof(UpdateAwareDisplayViewModelBase)) :
            base(componentResolver, className)
        {
            // Resolved here, but the view model registers with the loop only later, when
            // ShouldRetrieveData becomes true.
            this.updateLoop = componentResolver.Resolve<IUpdateLoop>();
            this.signalQueue = new SignalQueue();
        }
        #endregion
        #region Properties 

        /// <summary>
        /// Gets or sets the automatic data refresh rate in hertz.
        /// </summary>
        /// <value>
        /// The automatic data refresh rate in Hz.
        /// </value>

        public AutoDataRefreshRatesHz AutoDataRefreshRateHz
        {
            // Five is returned when no value has been stored.
            get => GetPropertyValue(AutoDataRefreshRatesHz.Five);
            set
            {
                if (SetPropertyValue(AutoDataRefreshRateHz, value))
                {
                    // Runs only on a real change, and the new period is applied on the next tick
                    // rather than immediately.
                    UpdateUiThrottleRate();
                }
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Processes signal queue
        /// </summary>
        /// <param name="elapsedTime">The elapsed time.</param>
        public void Update(TimeSpan elapsedTime)
        {
            // Queued actions run before throttling, so a rate change queued since the last tick
            // already governs this tick.
            this.ProcessSignalQueue();

            this.UpdateDataRequests(elapsedTime);
        }

        #endregion

        #region Private Methods

        private void ProcessSignalQueue()
        {
            int itemCount;
            do
            {
                // The queue is drained in batches of at most 16 into the reused array, and a full
                // batch means more may remain. Example: 40 queued gives 16, 16, 8. Exactly 32
                // gives 16, 16 and then an empty read.
                itemCount = this.signalQueue.Dequeue(this.newSignals, NewSignalsCount);
                for (var i = 0; i < itemCount; i++)
                {
                    // The cast holds because this class enqueues only ActionSignal instances.
                    var signal = (ActionSignal)this.newSignals[i];
                    signal.Action.Invoke();
                }

            } while (itemCount == NewSignalsCount);
        }

        private void SetUpdateFrequencyHertz(TimeSpan value)
        {
            // The same period keeps the accumulated time. A new period resets it to zero, so the
            // next OnUpdate waits a full new period.
            if (this.targetElapsedTime != value)
            {
                this.targetElapsedTime = value;
                this.timeSinceLastUpdate = TimeSpan.Zero;
            }
        }

        private void UpdateDataRequests(TimeSpan elapsedTime)
        {
            this.timeSinceLastUpdate += elapsedTime;

            // OnUpdate runs once per whole period elapsed, and the remainder is carried over.
            // Example: with a 200 ms period and a 450 ms tick, it runs twice and carries 50 ms.
            while (this.timeSinceLastUpdate >= this.targetElapsedTime)
            {
                OnUpdate();
                this.timeSinceLastUpdate -= this.targetElapsedTime;
            }
        }

        private void UpdateUiThrottleRate()
        {
            // Converted now, so the queued lambda captures this TimeSpan rather than reading the
            // property when it runs.
            var refreshRate = this.AutoDataRefreshRateHz.ConvertToTimeSpan();

            this.signalQueue.Enqueue(new ActionSignal(() => {
                SetUpdateFrequencyHertz(refreshRate);
            }));
        }
        #endregion

        #region Protected Methods
        /// <summary>
        /// Updates the specified action.
        /// </summary>
        /// <param name="action">The action.</param>
        protected void Update(Action action)
        {
            // The action runs on the next Update tick, after any actions queued before it.
            this.signalQueue.Enqueue(new ActionSignal(action));
        }
        #endregion

        #region Overridden Methods
        /// <summary>
        /// Called when [initialized].
        /// </summary>
        protected override void OnInitialised()
        {
            base.OnInitialised();

            // Set directly rather than queued, so the first ticks after initialisation already use
            // the configured rate.
            this.SetUpdateFrequencyHertz(this.AutoDataRefreshRateHz.ConvertToTimeSpan());
        }

        /// <summary>
        /// Notifies the should retrieve data changed.
        /// </summary>
        protected override void NotifyShouldRetrieveDataChanged()
        {
            base.NotifyShouldRetrieveDataChanged();

            if (ShouldRetrieveData)
            {
                // Registered under Title, and only while ShouldRetrieveData is true.
                this.updateLoop.Register(this, this.Title);
            }
            else
            {
                this.updateLoop.Unregister(this);
            }
        }
        /// <summary>
        /// Handles the update.
        /// </summary>
        protected abstract void OnUpdate();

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
        #endregion

        #region Private class

        /// <summary>
        /// Action signal
        /// </summary>
        /// <seealso cref="ISignal" />
        private class ActionSignal : ISignal
        {
            #region Fields
            /// <summary>
            /// Static, so every ActionSignal reports the same SignalId.
            /// </summary>
            private static readonly Guid Id = Guid.NewGuid();
            #endregion

            #region Constructors
            /// <summary>
            /// Initializes a new instance of the <see cref="ActionSignal"/> class.
            /// </summary>
            /// <param name="action">The action.</param>
            public ActionSignal(Action action)
            {
                this.Action = action;
            }
            #endregion

            #region Properties
            /// <summary>
            /// Gets the action.
            /// </summary>
            /// <value>
            /// The action.
            /// </value>
            public Action Action { get; }

            /// <summary>
            /// Gets the signal identifier.
            /// </summary>
            /// <value>
            /// The signal identifier.
            /// </value>
            public Guid SignalId => Id;

            #endregion
        }
        #endregion

    }
}
