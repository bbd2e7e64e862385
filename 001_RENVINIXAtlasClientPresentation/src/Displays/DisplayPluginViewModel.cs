using System;
using System.Runtime.CompilerServices;
using RENVINIX.Atlas.Api.Core;
using RENVINIX.Atlas.Api.Core.Presentation;
using RENVINIX.Atlas.Client.Platform.Parameters;
using RENVINIX.Atlas.Client.Platform.Sessions;

namespace RENVINIX.Atlas.Client.Presentation.Displays
{
    public abstract class DisplayPluginViewModel : DisposableBindableBase, IDisplayLetterViewModel
    {
        private DisplayEnvelopeViewModel envelopeViewModel;

        /// <summary>
        /// Throws until SetEnvelope has run, because the envelope field is still null.
        /// </summary>
        protected ICompositeSessionContainer ActiveCompositeSessionContainer => envelopeViewModel.ActiveCompositeSessionContainer;

        //
        // Summary:
        //     Gets a value indicating whether this instance can retrieve live data from the
        //     data source (either LiveData service or constructed from an offline archive).
        protected bool CanRetrieveData
        {
            get
            {
                // False before an envelope is attached or when no container is resolved, so
                // plugins can test it at any time.
                if (envelopeViewModel == null || ActiveCompositeSessionContainer == null)
                {
                    return false;
                }

                // Both the envelope flag and a primary composite session must be present.
                return envelopeViewModel.ShouldRetrieveData && ActiveCompositeSessionContainer.IsPrimaryCompositeSessionAvailable;
            }
        }

        /// <summary>
        /// Like ScopeIdentity, this needs SetEnvelope to have run first.
        /// </summary>
        protected bool IsSelected => envelopeViewModel.IsSelected;

        protected IScopeIdentity ScopeIdentity => envelopeViewModel.ScopeIdentity;

        protected IDisplayPluginServiceContext ServiceContext { get; private set; }

        //
        // Summary:
        //     An event handler that can be overridden to handle active page changes
        public virtual void OnActiveDisplayPageChanged(bool isActive)
        {
        }

        //
        // Summary:
        //     An event handler that can be overridden to indicate that the plugin can (true)
        //     or cannot (false) render its Display
        public virtual void OnCanRenderDisplayChanged(bool canRender)
        {
        }

        //
        // Summary:
        //     An event handler that can be overridden in plugins to observe changing sessions
        public virtual void OnCompositeSessionContainerChanged()
        {
        }

        //
        // Summary:
        //     An event handler that can be overridden to observe loaded sessions
        public virtual void OnCompositeSessionLoaded(CompositeSessionEventArgs args)
        {
        }

        //
        // Summary:
        //     An event handler that can be overridden to observe unloaded sessions
        public virtual void OnCompositeSessionUnLoaded(CompositeSessionUnloadedEventArgs args)
        {
        }

        //
        // Summary:
        //     An event handler that can be overridden to handle cursor updates
        public virtual void OnCursorDataPointChanged(ICompositeSession compositeSession)
        {
        }

        //
        // Summary:
        //     An event handler that can be overridden to observe new parameters
        public virtual void OnParameterAdded(ParameterEventArgs args)
        {
        }

        //
        // Summary:
        //     An event handler that can be overridden to observe new parameters
        public virtual void OnParameterContainerAdded(IDisplayParameterContainer parameterContainer)
        {
        }

        //
        // Summary:
        //     An event handler that can be overridden to observe parameter removals
        public virtual void OnParameterContainerRemoved(Guid instanceIdentifier)
        {
        }

        //
        // Summary:
        //     An event handler that can be overridden to observe parameter removals
        public virtual void OnParameterRemoved(ParameterEventArgs args)
        {
        }

        //
        // Summary:
        //     An event handler that can be overridden to handle session time range changes
        public virtual void OnSessionTimeRangeChanged(ICompositeSession compositeSession)
        {
        }

        //
        // Summary:
        //     Explicitly marks the provided value type to indicate that this data was queried
        //     (as opposed to defaulted)
        //
        // Parameters:
        //   defaultValue:
        //     The initial value.
        //
        //   propertyName:
        //     The property name
        //
        // Returns:
        //     An explicit instance of the provided value type
        public T ReadProperty<T>(T defaultValue, [CallerMemberName] string propertyName = "")
        {
            // Delegates with the caller's member name, so the key is the plugin property's name
            // and not ReadProperty.
            return envelopeViewModel.ReadProperty(defaultValue, propertyName);
        }

        //
        // Summary:
        //     Save the provided value against a named property for this display.
        //
        // Parameters:
        //   item:
        //     The value to write to persistent storage
        //
        //   propertyName:
        //     The property name
        public void SaveProperty<T>(T item, [CallerMemberName] string propertyName = "")
        {
            envelopeViewModel.SaveProperty(item, propertyName);
        }

        protected override void OnDisposeManagedResources()
        {
            // The plugin owns its envelope, and disposing the envelope in turn disposes this
            // letter again.
            envelopeViewModel?.Dispose();
        }

        //
        // Summary:
        //     An event handler that can be overridden to handle initialization
        protected virtual void OnInitialised()
        {
        }

        internal void SetEnvelope(DisplayEnvelopeViewModel wrapperViewModel)
        {
            // Set before OnInitialised so overrides can use ServiceContext and the envelope
            // properties.
            envelopeViewModel = wrapperViewModel;
            ServiceContext = wrapperViewModel.ServiceComponentContext;
            OnInitialised();
        }

        protected DisplayPluginViewModel()
        {
        }
    }
}
