/*
 * Declares a disposable contract that tracks one active display and one active page by scope
 * identity. It offers calls to set, query and remove each of them, raises events when either
 * changes or is removed, and holds a flag for whether a dialog is open on the active display.
 */
using System;
using RENVINIX.Atlas.Api.AxisMapping;
using RENVINIX.Atlas.Api.Core;
using RENVINIX.Atlas.Api.Presentation.ViewModels;

namespace RENVINIX.Atlas.Api.Presentation.Displays
{
    public interface IActiveDisplayManager : IDisposable
    {
        event EventHandler<ScopeIdentityEventArgs> ActiveDisplayChanged;

        event EventHandler<ScopeIdentityEventArgs> ActivePageChanged;

        event EventHandler ActiveDisplayRemoved;

        event EventHandler ActivePageRemoved;

        bool IsDialogOpenOnActiveDisplay { get; set; }

        event EventHandler<OverlayOnActiveDisplayChangedEventArgs> DialogOpenOnActiveDisplayChanged;

        IDisplayViewModel GetActiveDisplay();

        IScopeIdentity GetActiveDisplayScopeIdentity();

        string GetActiveDisplayTitle();

        IXAxisMappingAdapter GetActiveDisplayXAxisMappingAdapter();

        IScopeIdentity GetActivePageScopeIdentity();

        bool IsActiveDisplay(IScopeIdentity scopeIdentity);

        bool IsActivePage(IScopeIdentity scopeIdentity);

        void RemoveActiveDisplay(IScopeIdentity scopeIdentity);

        void RemoveActivePage(IScopeIdentity scopeIdentity);

        /// <summary>
        /// Unlike SetActivePage, this takes the display view model itself rather than a scope
        /// identity, and GetActiveDisplay returns that same kind of object.
        /// </summary>
        void SetActiveDisplay(IDisplayViewModel activeDisplayViewModel);

        void SetActivePage(IScopeIdentity scopeIdentity);
    }
}
