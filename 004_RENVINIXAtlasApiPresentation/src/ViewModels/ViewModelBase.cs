using RENVINIX.Atlas.Api.Core;
using RENVINIX.Atlas.Api.Core.Presentation;
using RENVINIX.Atlas.Api.Model;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Reactive.Disposables;

namespace RENVINIX.Atlas.Api.Presentation.ViewModels
{
    /// <summary>
    /// Base for view models that provides the model, busy flag, property change notification and a
    /// CompositeDisposable disposed with the view model.
    /// </summary>
    public abstract class ViewModelBase : NotifyingDisposableBase, IViewModel
    {
        private bool isBusy;

        protected ViewModelBase()
        {
            InstanceIdentifier = Guid.NewGuid();
            // Anything added to Disposables is disposed in OnDisposeManagedResources.
            Disposables = new CompositeDisposable();
        }

        public event PropertyChangedEventHandler PropertyChanged;


        protected CompositeDisposable Disposables { get; }

        [Browsable(false)]
        public Guid InstanceIdentifier { get; protected set; }

        [Browsable(false)]
        public bool IsBusy
        {
            get => isBusy;
            set
            {
                // Setting the same value raises no notification.
                if (isBusy == value)
                    return;
                isBusy = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Validate runs on every read, and no notification is raised when validity changes.
        /// </summary>
        [Browsable(false)]
        public bool IsValid => Validate();

        /// <summary>
        /// Gets the <see cref="EntityBase" /> that defines this view model
        /// </summary>
        [Browsable(false)]
        public EntityBase Model { get; private set; }

        /// <summary>
        /// Notifies the model properties changed.
        /// </summary>
        protected virtual void NotifyModelPropertiesChanged()
        {
            // Listeners to model-derived values must subscribe to the single name
            // "ModelProperties".
            OnPropertyChanged("ModelProperties");
        }

        /// <summary>
        /// Notifies the property changed.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        [NotifyPropertyChangedInvocator]
        public virtual void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            OnPropertyChanged(propertyName);
        }

        /// <summary>
        /// Sets the specified model.
        /// </summary>
        /// <param name="model">The model.</param>
        public void SetModel(EntityBase model)
        {
            // A null model is ignored, so the previous Model stays and InitialiseModel is not
            // called.
            if (null == model) return;

            // InitialiseModel runs on every SetModel call with a non-null model, including a
            // repeat with the same model.
            Model = model;
            InitialiseModel();
        }

        /// <summary>
        /// Initializes the model.
        /// </summary>
        public virtual void InitialiseModel()
        {
        }

        /// <summary>
        /// Subscribes to a <see cref="E:PropertyChanged" /> event, using a weak reference.
        /// </summary>
        /// <param name="handler">The handler.</param>
        /// <param name="propertyName">Name of the property.</param>
        public void SubscribeToPropertyChanged(EventHandler<PropertyChangedEventArgs> handler, string propertyName)
        {
            // Goes through the WPF weak event manager, so this view model does not keep the
            // subscriber alive. Only changes to propertyName reach the handler.
            PropertyChangedEventManager.AddHandler(this, handler, propertyName);
        }

        /// <summary>
        /// Unsubscribes from a <see cref="E:PropertyChanged" /> event.
        /// </summary>
        /// <param name="handler">The handler.</param>
        /// <param name="propertyName">Name of the property.</param>
        public void UnsubscribeFromPropertyChanged(EventHandler<PropertyChangedEventArgs> handler, string propertyName)
        {
            PropertyChangedEventManager.RemoveHandler(this, handler, propertyName);
        }

        protected override void OnDisposeManagedResources()
        {
            // Overrides in subclasses must call base, or the Disposables are never disposed.
            Disposables.Dispose();
        }

        /// <summary>
        /// Notifies the property changed.
        /// </summary>
        /// <param name="propertyChangedEventArgs">The property changed event arguments.</param>
        [NotifyPropertyChangedInvocator]
        protected virtual void NotifyPropertyChanged(PropertyChangedEventArgs propertyChangedEventArgs)
        {
            PropertyChanged?.Invoke(this, propertyChangedEventArgs);
        }

        /// <summary>
        /// Sets the <paramref name="storage">property storage</paramref> if the <paramref name="value"/> has changed.
        /// </summary>
        /// <typeparam name="T">Generic type of the <paramref name="storage"/></typeparam>
        /// <param name="storage">Property storage</param>
        /// <param name="value">New value for the property</param>
        /// <param name="propertyName">Name of the property</param>
        /// <returns><c>true</c>, if the property storage's value has been modified; otherwise, <c>false</c>.</returns>
        protected virtual bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            // Uses object.Equals, so value types are boxed and null compared with null counts as
            // unchanged.
            if (Equals(storage, value))
                return false;

            storage = value;
            // Notifies after storage is updated, so handlers read the new value.
            NotifyPropertyChanged(propertyName);

            return true;
        }

        /// <summary>
        /// Sets the <paramref name="storage">property storage</paramref> if the <paramref name="value"/> has changed.
        /// </summary>
        /// <typeparam name="T">Generic type of the <paramref name="storage"/></typeparam>
        /// <param name="storage">Property storage</param>
        /// <param name="value">New value for the property</param>
        /// <param name="propertyChangedEventArgs">Property changed event arguments to notify observers</param>
        /// <returns><c>true</c>, if the property storage's value has been modified; otherwise, <c>false</c>.</returns>
        protected virtual bool SetProperty<T>(ref T storage, T value, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            if (Equals(storage, value))
                return false;

            storage = value;
            NotifyPropertyChanged(propertyChangedEventArgs);

            return true;
        }

        protected virtual bool Validate()
        {
            // In the base class, we are validated to a trivial degree.
            return true;
        }

        [NotifyPropertyChangedInvocator]
        private void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
