using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using RENVINIX.Atlas.Api.Core.System;

namespace RENVINIX.Atlas.Api.Core.Presentation
{
    /// <summary>
    /// An abstract INotifyPropertyChanged implementation and IDisposable for which to provide a base to managed instances on.
    /// </summary>
    public abstract class DisposableBindableBase : DisposableBase, INotifyOfDisposal
    {
        #region Private Fields

        /// <summary>
        /// The bindable base delegate to speed things up.
        /// </summary>
        private readonly BindableBaseDelegate bindableBaseDelegate = new BindableBaseDelegate();

        #endregion
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="DisposableBindableBase"/> class.
        /// </summary>
        protected DisposableBindableBase()
        {
            // The inner object's notifications are forwarded through this instance, so listeners
            // see this instance as the sender.
            this.bindableBaseDelegate.PropertyChanged += this.FirePropertyChanged;
        }

        #endregion
        #region Implementation of INotifyOfDisposal

        /// <summary>
        /// Occurs when the object has finished being disposed.
        /// </summary>
        public event EventHandler Disposed;

        #endregion
        #region Implementation of IDisposable

        /// <summary>
        /// Disposes this instance. By derived classes.
        /// </summary>
        /// <param name="isDisposing"><c>true</c> if the instance is being disposed.</param>
        protected override void Dispose(bool isDisposing)
        {
            // Base disposal runs first, so the managed and unmanaged callbacks complete before the
            // forwarding is removed.
            base.Dispose(isDisposing);
            if (isDisposing)
            {
                // Unhooked only on the Dispose path, because on the finalizer path the inner
                // object may already be gone.
                this.bindableBaseDelegate.PropertyChanged -= this.FirePropertyChanged;
            }
            // Raised on every call, including repeated Dispose calls and the finalizer path,
            // because the base guard returns before this line is reached.
            this.Disposed?.Invoke(this, EventArgs.Empty);
        }

        #endregion
        #region Implementation of INotifyPropertyChanged

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
        #region Notifications

        /// <summary>
        /// Notifies listeners that a property value has changed.
        /// </summary>
        /// <param name="propertyName">Name of the property used to notify listeners. This
        /// value is optional and can be provided automatically when invoked from compilers
        /// that support <see cref="T:System.Runtime.CompilerServices.CallerMemberNameAttribute"/>.</param>
        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Notifies listeners that a property value has changed.
        /// </summary>
        /// <param name="propertyChangedEventArgs">The <see cref="T:System.ComponentModel.PropertyChangedEventArgs"/> instance containing the event data.</param>
        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged(PropertyChangedEventArgs propertyChangedEventArgs)
        {
            this.PropertyChanged?.Invoke(this, propertyChangedEventArgs);
        }

        /// <summary>
        /// Checks if a property already matches a desired value.  Sets the property and
        /// notifies listeners only when necessary.
        /// </summary>
        /// <typeparam name="T">Type of the property.</typeparam>
        /// <param name="storage">Reference to a property with both getter and setter.</param>
        /// <param name="value">Desired value for the property.</param>
        /// <param name="propertyName">Name of the property used to notify listeners. This
        /// value is optional and can be provided automatically when invoked from compilers that
        /// support CallerMemberName.</param>
        /// <returns>
        /// True if the value was changed, false if the existing value matched the
        /// desired value.
        /// </returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        protected virtual bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            // Forwards to the inner BindableBase. A change comes back through FirePropertyChanged
            // and is raised with this instance as the sender.
            return this.bindableBaseDelegate.SetPropertyValue<T>(ref storage, value, propertyName);
        }

        /// <summary>
        /// Checks if a property already matches a desired value.  Sets the property and
        /// notifies listeners only when necessary.
        /// </summary>
        /// <typeparam name="T">Type of the property.</typeparam>
        /// <param name="storage">Reference to a property with both getter and setter.</param>
        /// <param name="value">Desired value for the property.</param>
        /// <param name="propertyChangedEventArgs">The <see cref="T:System.ComponentModel.PropertyChangedEventArgs"/> instance containing the event data.</param>
        /// <returns>
        /// True if the value was changed, false if the existing value matched the
        /// desired value.
        /// </returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        protected virtual bool SetProperty<T>(ref T storage, T value, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // Same forwarding path as above, keeping the caller-supplied event args.
            return this.bindableBaseDelegate.SetPropertyValue<T>(ref storage, value, propertyChangedEventArgs);
        }

        #endregion
        #region Event Delegates

        /// <summary>
        /// Called when the base view model needs to fire a property change event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="propertyChangedEventArgs">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void FirePropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // Ignores the inner sender and raises the event from this instance, through the
            // overridable method.
            this.OnPropertyChanged(propertyChangedEventArgs);
        }

        #endregion
        #region Nested Types

        /// <summary>
        /// A simple wrapper so we don't have to create a virtual dispatch method call within our constructors, so we can bind and dispatch the correct
        /// logic for properly raising the property change notifications.
        /// </summary>
        private sealed class BindableBaseDelegate : BindableBase
        {
            #region Notifications

            /// <summary>
            /// Sets the property value using the delegate.
            /// </summary>
            /// <typeparam name="T"></typeparam>
            /// <param name="storage"></param>
            /// <param name="value"></param>
            /// <param name="propertyName"></param>
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public bool SetPropertyValue<T>(ref T storage, T value, string propertyName)
            {
                // Exposes the protected BindableBase.SetProperty to the outer class.
                return this.SetProperty<T>(ref storage, value, propertyName);
            }

            /// <summary>
            /// Sets the property value using the delegate.
            /// </summary>
            /// <typeparam name="T"></typeparam>
            /// <param name="storage"></param>
            /// <param name="value"></param>
            /// <param name="propertyChangedEventArgs"></param>
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public bool SetPropertyValue<T>(ref T storage, T value, PropertyChangedEventArgs propertyChangedEventArgs)
            {
                // Exposes the event-args overload in the same way.
                return this.SetProperty<T>(ref storage, value, propertyChangedEventArgs);
            }

            #endregion
        }

        #endregion
    }
}
