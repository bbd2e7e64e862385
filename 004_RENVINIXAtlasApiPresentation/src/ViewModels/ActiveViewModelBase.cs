/*
 * Base view model for an item's window state: active, selected, keyboard focus, open, floating and
 * dragging flags, plus an image, a window group name and a title stored on the model. Setters
 * raise property change notifications only when a value actually changes, except IsDragging.
 * Changes to active, focus and selection also run virtual hooks, which only log by default.
 * Gaining or losing keyboard focus also sets IsActive. Signal bus subscriptions made through
 * Subscribe are kept in Disposables, so they share this view model's lifetime.
 */
namespace RENVINIX.Atlas.Api.Presentation.ViewModels
{
    using System;
    using System.Windows.Media;

    using RENVINIX.Atlas.Api.Core.Diagnostics;
    using RENVINIX.Atlas.Api.Core.Signals;

    public abstract class ActiveViewModelBase : ViewModelBase, IActiveViewModel
    {
        private readonly ILogger logger;
        private ImageSource imageSource;
        private bool isActive;
        private bool isDragging;
        private bool isFloating;
        private bool isKeyboardFocusWithin;
        private bool isOpen;
        private bool isSelected;
        private string windowGroupName;

        protected ActiveViewModelBase(ILogger logger, ISignalBus signalBus)
        {
            this.logger = logger;
            this.SignalBus = signalBus;
        }

        public ImageSource ImageSource
        {
            get
            {
                return this.imageSource;
            }
            set
            {
                // Uses static Equals so a null old or new image is handled; assigning an equal
                // image raises no notification.
                if (Equals(this.imageSource, value))
                {
                    return;
                }

                this.imageSource = value;
                this.NotifyPropertyChanged(nameof(this.ImageSource));
            }
        }

        public virtual bool IsActive
        {
            get
            {
                return this.isActive;
            }
            set
            {
                // OnIsActiveChanged runs only when SetProperty reports an actual change, so
                // assigning the same value again stays silent.
                if (this.SetProperty(ref this.isActive, value))
                {
                    this.OnIsActiveChanged();
                }
            }
        }

        public bool IsDragging
        {
            get
            {
                return this.isDragging;
            }
            set
            {
                // There is no change check and no notification here: every assignment, even of the
                // same value, calls SetChildrenDragging.
                this.isDragging = value;
                this.SetChildrenDragging();
            }
        }

        public virtual bool IsFloating
        {
            get
            {
                return this.isFloating;
            }
            set
            {
                this.SetProperty(ref this.isFloating, value);
            }
        }

        public virtual bool IsKeyboardFocusWithin
        {
            get
            {
                return this.isKeyboardFocusWithin;
            }
            set
            {
                if (this.SetProperty(ref this.isKeyboardFocusWithin, value))
                {
                    // The hook runs before IsActive is updated, so an override still sees the old
                    // IsActive. After that, focus true makes the item active and focus false
                    // deactivates it.
                    this.OnIsKeyboardFocusWithinChanged();
                    this.IsActive = value;
                }
            }
        }

        public virtual bool IsOpen
        {
            get
            {
                return this.isOpen;
            }
            set
            {
                this.SetProperty(ref this.isOpen, value);
            }
        }

        public virtual bool IsSelected
        {
            get
            {
                return this.isSelected;
            }
            set
            {
                if (this.SetProperty(ref this.isSelected, value))
                {
                    this.OnIsSelectedChanged();
                }
            }
        }

        protected ISignalBus SignalBus { get; }

        public string Title
        {
            get
            {
                return this.Model.Title;
            }
            set
            {
                // Title has no backing field of its own; it reads and writes Model.Title and
                // notifies only when the text differs.
                if (this.Model.Title != value)
                {
                    this.Model.Title = value;
                    this.NotifyPropertyChanged();
                }
            }
        }

        public string WindowGroupName
        {
            get { return this.windowGroupName; }
            set { this.SetProperty(ref this.windowGroupName, value); }
        }

        /// <summary>
        /// Returns false unless a subclass overrides it.
        /// </summary>
        public virtual bool ShouldCloseWithChildren()
        {
            return false;
        }

        public virtual void LoadModel()
        {
        }

        protected override void OnDisposeManagedResources()
        {
            // Clearing selection before base disposal means that, if the item was selected,
            // OnIsSelectedChanged and any override run before the base cleanup.
            this.IsSelected = false;

            base.OnDisposeManagedResources();
        }

        protected virtual void OnIsActiveChanged()
        {
            this.logger.Trace("IsActive changed: {0} to {1}", this.Title, this.IsActive);
        }

        protected virtual void OnIsKeyboardFocusWithinChanged()
        {
            this.logger.Trace("IsKeyboardFocusWithin changed: {0} to {1}", this.Title, this.IsKeyboardFocusWithin);
        }

        protected virtual void OnIsSelectedChanged()
        {
            this.logger.Trace("IsSelected changed: {0} to {1}", this.Title, this.IsSelected);
        }

        protected virtual void SetChildrenDragging()
        {
        }

        protected void Subscribe<T>(Action<T> action) where T : ISignal
        {
            // The subscription returned by the bus goes into Disposables, which ties its lifetime
            // to this view model.
            this.Disposables.Add(this.SignalBus.Subscribe(action));
        }
    }
}
