using System;
using RENVINIX.Atlas.Api.AxisMapping;
using RENVINIX.Atlas.Api.Core;
using RENVINIX.Atlas.Api.Presentation.Displays;
using RENVINIX.Atlas.Api.Presentation.ViewModels;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf
{
    /// <summary>
    /// Keeps the active display and the active page and tells when either changes or goes away.
    /// Scopes are matched by their identity string. Setting the display or page that is already
    /// active raises nothing.
    /// </summary>
    internal sealed class ActiveDisplayManager : IActiveDisplayManager
    {
        private readonly object syncRoot = new object();
        private IDisplayViewModel activeDisplay;
        private IScopeIdentity activePage;
        private bool isDialogOpenOnActiveDisplay;

        public event EventHandler<ScopeIdentityEventArgs> ActiveDisplayChanged;

        public event EventHandler<ScopeIdentityEventArgs> ActivePageChanged;

        public event EventHandler ActiveDisplayRemoved;

        public event EventHandler ActivePageRemoved;

        public event EventHandler<OverlayOnActiveDisplayChangedEventArgs> DialogOpenOnActiveDisplayChanged;

        public bool IsDialogOpenOnActiveDisplay
        {
            get => this.isDialogOpenOnActiveDisplay;
            set
            {
                if (this.isDialogOpenOnActiveDisplay == value)
                {
                    return;
                }

                this.isDialogOpenOnActiveDisplay = value;
                this.DialogOpenOnActiveDisplayChanged?.Invoke(this, new OverlayOnActiveDisplayChangedEventArgs(value));
            }
        }

        public IDisplayViewModel GetActiveDisplay() => this.activeDisplay;

        public IScopeIdentity GetActiveDisplayScopeIdentity() => this.activeDisplay?.ScopeIdentity;

        public string GetActiveDisplayTitle() => this.activeDisplay?.Title ?? string.Empty;

        /// <summary>
        /// The x-axis mapping of the active display, or null when there is no active display or
        /// it takes no x-axis mapping.
        /// </summary>
        public IXAxisMappingAdapter GetActiveDisplayXAxisMappingAdapter() => (this.activeDisplay as IXAxisMappingConsumer)?.XAxisMappingAdapter;

        public IScopeIdentity GetActivePageScopeIdentity() => this.activePage;

        public bool IsActiveDisplay(IScopeIdentity scopeIdentity) => IsSameScope(this.activeDisplay?.ScopeIdentity, scopeIdentity);

        public bool IsActivePage(IScopeIdentity scopeIdentity) => IsSameScope(this.activePage, scopeIdentity);

        public void RemoveActiveDisplay(IScopeIdentity scopeIdentity)
        {
            lock (this.syncRoot)
            {
                if (!this.IsActiveDisplay(scopeIdentity))
                {
                    return;
                }

                this.activeDisplay = null;
                this.isDialogOpenOnActiveDisplay = false;
            }

            this.ActiveDisplayRemoved?.Invoke(this, EventArgs.Empty);
        }

        public void RemoveActivePage(IScopeIdentity scopeIdentity)
        {
            lock (this.syncRoot)
            {
                if (!this.IsActivePage(scopeIdentity))
                {
                    return;
                }

                this.activePage = null;
            }

            this.ActivePageRemoved?.Invoke(this, EventArgs.Empty);
        }

        public void SetActiveDisplay(IDisplayViewModel activeDisplayViewModel)
        {
            lock (this.syncRoot)
            {
                if (ReferenceEquals(this.activeDisplay, activeDisplayViewModel))
                {
                    return;
                }

                this.activeDisplay = activeDisplayViewModel;
            }

            this.ActiveDisplayChanged?.Invoke(this, new ScopeIdentityEventArgs(activeDisplayViewModel?.ScopeIdentity));
        }

        public void SetActivePage(IScopeIdentity scopeIdentity)
        {
            lock (this.syncRoot)
            {
                if (IsSameScope(this.activePage, scopeIdentity))
                {
                    return;
                }

                this.activePage = scopeIdentity;
            }

            this.ActivePageChanged?.Invoke(this, new ScopeIdentityEventArgs(scopeIdentity));
        }

        public void Dispose()
        {
            this.activeDisplay = null;
            this.activePage = null;
            this.ActiveDisplayChanged = null;
            this.ActivePageChanged = null;
            this.ActiveDisplayRemoved = null;
            this.ActivePageRemoved = null;
            this.DialogOpenOnActiveDisplayChanged = null;
        }

        private static bool IsSameScope(IScopeIdentity first, IScopeIdentity second)
        {
            return first != null && second != null && string.Equals(first.Identity, second.Identity, StringComparison.Ordinal);
        }
    }
}
