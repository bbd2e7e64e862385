using RENVINIX.Atlas.Api.Core;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Model;
using RENVINIX.Atlas.Api.Presentation.Extensions;
using RENVINIX.Atlas.Api.Presentation.Menu;
using RENVINIX.Atlas.Api.Presentation.Commands;
using RENVINIX.Atlas.Api.Presentation.Properties;
using RENVINIX.Atlas.Api.Presentation.Signals;
using RENVINIX.Atlas.Api.Signals;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Windows.Input;
using RENVINIX.Atlas.Api.Core.Sessions;

namespace RENVINIX.Atlas.Api.Presentation.ViewModels
{
    /// <summary>
    /// A base class for view models which are bound to Atlas framework
    /// </summary>
    public abstract class ScopedActiveViewModelBase : ActiveViewModelBase, IScopedActiveViewModel
    {
        #region Constants
        /// <summary>
        /// The composite session container association default
        /// </summary>
        protected const int ContainerAssociationDefault = 0;
        /// <summary>
        /// The no container association
        /// </summary>
        protected const int ContainerAssociationNone = -1;

        /// <summary>
        /// The default icon image color
        /// </summary>
        public static readonly AtlasColor DefaultIconImageColor = new AtlasColor(50, 100, 100, 100);
        #endregion

        #region Fields
        /// <summary>
        /// Used by both context-menu builders.
        /// </summary>
        private readonly IContextMenuManager contextMenuManager;
        private bool isLockedToCurrentAssociation;
        private IScopeIdentity scopeIdentity;
        private string serializationId;
        private bool shouldRetrieveData;
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="ScopedActiveViewModelBase" /> class.
        /// </summary>
        /// <param name="logger">The logger.</param>
        /// <param name="signalBus">The signal bus.</param>
        /// <param name="sessionService">The session service.</param>
        /// <param name="contextMenuManager">The context menu manager.</param>
        protected ScopedActiveViewModelBase(ILogger logger, ISignalBus signalBus, ISessionService sessionService, IContextMenuManager contextMenuManager)
            : base(logger, signalBus)
        {
            this.SessionService = sessionService;
            this.contextMenuManager = contextMenuManager;

            // Each command is created once and shared by every menu item the builders produce.
            // Container items pass their InstanceIdentifier as the command parameter.
            SetCompositeSessionContainerCommand = new DelegateCommand<CompositeSessionContainerIdentifier>(ExecuteContainerChangedCommand);
            SetLockedToAssociationCommand = new DelegateCommand(ExecuteToggleLockedToAssociationCommand);
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets a value indicating whether this instance is locked to current association.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is locked to current association; otherwise, <c>false</c>.
        /// </value>
        public bool IsLockedToCurrentAssociation
        {
            get => this.isLockedToCurrentAssociation;
            set
            {
                // The Model is written only on a real change. Setting the same value raises no
                // notification and leaves the Model untouched. A change while Model is null cannot
                // be copied into it.
                if (this.SetProperty(ref this.isLockedToCurrentAssociation, value))
                {
                    this.Model.IsLockedToCurrentAssociation = value;
                }
            }
        }
        /// <summary>
        /// Gets or sets the scope identity.
        /// </summary>
        /// <value>
        /// The scope identity.
        /// </value>
        public IScopeIdentity ScopeIdentity
        {
            get => this.scopeIdentity;
            set
            {
                // An equal identity skips HandleScopeIdentityChanged, so no Model write and no
                // WindowMoved signal happen.
                if (Equals(this.scopeIdentity, value))
                    return;

                this.scopeIdentity = value;
                // The Model is synced and WindowMoved is sent before PropertyChanged is raised, so
                // listeners to ScopeIdentity see the Model already updated.
                this.HandleScopeIdentityChanged();

                this.NotifyPropertyChanged();
            }
        }
        /// <summary>
        /// Gets or sets the serialization identifier.
        /// This is used to help with session save/load
        /// </summary>
        /// <value>
        /// The serialization identifier.
        /// </value>
        public string SerializationId
        {
            get => serializationId;
            set
            {
                this.serializationId = value;

                NotifyPropertyChanged();
            }
        }
        /// <summary>
        /// Gets the session service.
        /// </summary>
        /// <value>
        /// The session service.
        /// </value>
        protected ISessionService SessionService { get; }
        /// <summary>
        /// Gets the command to change composite session container
        /// </summary>
        /// <value>
        /// The set composite session container command.
        /// </value>
        public ICommand SetCompositeSessionContainerCommand { get; }
        /// <summary>
        /// Gets the set locked to association command.
        /// </summary>
        /// <value>
        /// The set locked to association command.
        /// </value>
        public ICommand SetLockedToAssociationCommand { get; }
        /// <summary>
        /// Gets a value indicating whether this instance should target session library data.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance should retrieve data; otherwise, <c>false</c>.
        /// </value>
        public virtual bool ShouldRetrieveData
        {
            get => this.shouldRetrieveData;
            set
            {
                // Unchanged values are ignored, so NotifyShouldRetrieveDataChanged runs only on a
                // real transition. The update-aware subclasses register with or unregister from
                // the update loop there.
                if (this.shouldRetrieveData == value) return;

                this.shouldRetrieveData = value;

                NotifyShouldRetrieveDataChanged();
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Initialises this instance.
        /// </summary>
        /// <exception cref="System.InvalidOperationException">The Model has not been set before Initialise() is called.</exception>
        public void Initialise()
        {
            // SetModel must run first, because the scope identity and ProcessModel both read the
            // Model.
            if (null == this.Model)
            {
                throw new InvalidOperationException($"{this.GetType().Name} should have Model set before Initialise() called.");
            }

            // The lookup result is not checked, so a model without a "ClonedIdentity" entry still
            // gets a scope identity.
            this.Model.TryGetValue<string>("ClonedIdentity", out var cloneIdentity);
            // This goes through the property setter and so runs HandleScopeIdentityChanged.
            // Because the identity is built from the Model's own identities, the handler normally
            // finds nothing to copy back.
            ScopeIdentity = new ScopeIdentity(this.Model.Identity, this.Model.ParentIdentity, cloneIdentity);

            if (this.Model is Display display)
            {
                // TypeName is set after the assignment, so it plays no part in the setter's change
                // check and raises no notification.
                ScopeIdentity.TypeName = display.DisplayType;
            }

            // ProcessModel runs after ScopeIdentity exists and before OnInitialised, so
            // OnInitialised overrides see a processed model.
            ProcessModel();

            OnInitialised();
        }

        /// <summary>
        /// Determines if the currently selected item is a descendant of the current view model
        /// </summary>
        /// <param name="identity">Identity of the currently selected item</param>
        /// <returns>True if the selected item is a descendant of the current view model; otherwise false</returns>
        public virtual bool SelectedIsDescendant(string identity) => false;

        #endregion

        #region IScopedActiveViewModel Members

        /// <summary>
        /// The explicit implementation forwards to the protected virtual SetIcon, so subclasses
        /// override that method instead.
        /// </summary>
        void IScopedActiveViewModel.SetIcon(AtlasColor color)
        {
            SetIcon(color);
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Builds the context menu for actions applicable to the viewmodels model
        /// </summary>
        protected List<IContextMenuItemViewModel> BuildContextMenuForActions()
        {
            var actionContextMenu = new List<IContextMenuItemViewModel>();

            var copyMenuItem = contextMenuManager.CreateMenuItem("Copy", false, new DelegateCommand(ExecuteCopyDisplay));
            // Paste items generated from the clipboard are added first. The final order is paste
            // items, then Copy, Duplicate and Export.
            actionContextMenu.AddRange(contextMenuManager.GeneratePasteDisplayContextMenuItemsFromClipboard(PasteDisplay));

            // Duplicate receives this.Model as its command parameter, while Copy and Export cast
            // Model to Display themselves. The menu therefore only works for view models whose
            // Model is a Display.
            var duplicateMenuItem = contextMenuManager.CreateMenuItem("Duplicate", false, new DelegateCommand<Display>(d =>
            {
                this.SignalBus.Send(new DuplicateDisplay(d));
            }), this.Model);

            var exportMenuItem = contextMenuManager.CreateMenuItem("Export", false, new DelegateCommand(() =>
            {
                this.SignalBus.Send(new ExportDisplay((Display)this.Model));
            }));

            actionContextMenu.Add(copyMenuItem);
            actionContextMenu.Add(duplicateMenuItem);
            actionContextMenu.Add(exportMenuItem);

            return actionContextMenu;
        }

        /// <summary>
        /// Builds the context menu items for session.
        /// </summary>
        /// <param name="menuSeparatorAtBottom">if set to <c>true</c> [menu separator at bottom].</param>
        protected List<IContextMenuItemViewModel> BuildContextMenuItemsForSession(bool menuSeparatorAtBottom = true)
        {
            var contextMenu = new List<IContextMenuItemViewModel>();

            // Exactly one separator is added, at the top when menuSeparatorAtBottom is false and
            // at the bottom otherwise.
            if (!menuSeparatorAtBottom)
            {
                contextMenu.Add(contextMenuManager.CreateMenuSeparator());
            }

            // While locked, the container choices and the no-association item are left out. Only
            // the lock toggle remains, so the user can still unlock.
            if (!IsLockedToCurrentAssociation)
            {
                // Ordering by SetNumber makes the menu order follow the set numbers, whatever
                // order the controllers come in.
                foreach (var container in SessionService.CompositeSessionContainerControllers.OrderBy(x => x.SetNumber))
                {
                    var sessionCount = container.GenerateSetDescription();
                    var iconImage = IconGenerator.CreateSessionTagIcon(container.GetContainerIconColor(DefaultIconImageColor));

                    var shortcutText = string.Empty;
                    // Only set numbers below 10 get shortcut text. The set number fills {0} in the
                    // format from GetChangeContainerShortcutText. The base returns an empty
                    // format, so no shortcut shows unless an override supplies one.
                    if (container.SetNumber < 10)
                    {
                        shortcutText = string.Format(this.GetChangeContainerShortcutText(), container.SetNumber);
                    }
                    var containerMenuItem = contextMenuManager.CreateMenuItem(sessionCount, shortcutText, false, SetCompositeSessionContainerCommand, container.InstanceIdentifier, iconImage, false);
                    contextMenu.Add(containerMenuItem);
                }


                // Sending CompositeSessionContainerIdentifier.Empty as the parameter is how an
                // OnContainerChangedCommand override tells this item apart from a real container.
                var noAssociationMenuItem = contextMenuManager.CreateMenuItem(Resources.NoAssociationMenuText, this.GetNoAssociationContainerShortcutText(), false, SetCompositeSessionContainerCommand, CompositeSessionContainerIdentifier.Empty, null, false);
                contextMenu.Add(noAssociationMenuItem);
            }

            // The lock item is always present. Its checked state is copied when the menu is built,
            // so a menu built before a toggle shows the old state.
            var lockMenuItem = contextMenuManager.CreateMenuItem(Resources.LockMenuText, null, true, SetLockedToAssociationCommand, CompositeSessionContainerIdentifier.Empty, null, false);
            lockMenuItem.IsChecked = IsLockedToCurrentAssociation;
            contextMenu.Add(lockMenuItem);

            if (menuSeparatorAtBottom)
            {
                contextMenu.Add(contextMenuManager.CreateMenuSeparator());
            }

            return contextMenu;
        }

        /// <summary>
        /// Called when [dispose managed resources].
        /// </summary>
        protected override void OnDisposeManagedResources()
        {
            // Clearing this before base disposal fires NotifyShouldRetrieveDataChanged while the
            // instance is still intact. This only happens when it was true, since the setter
            // ignores unchanged values.
            this.ShouldRetrieveData = false;
            base.OnDisposeManagedResources();
        }

        /// <summary>
        /// Gets the change container shortcut text.
        /// </summary>
        /// <returns></returns>
        protected virtual string GetChangeContainerShortcutText()
        {
            return string.Empty;
        }

        /// <summary>
        /// Gets the container association set number.
        /// </summary>
        /// <param name="currentAssociatedContainerSetNumber">The current associated container set number.</param>
        /// <param name="compositeSessionContainerController">The composite session container controller.</param>
        /// <param name="removeContainerAssociation">if set to <c>true</c> [remove container association].</param>
        /// <returns></returns>
        protected int GetContainerAssociationSetNumber(int currentAssociatedContainerSetNumber, ICompositeSessionContainerController compositeSessionContainerController, bool removeContainerAssociation)
        {
            // A given controller wins. With none, the current number is kept unless removal is
            // requested, which gives ContainerAssociationNone. Example: current 3, null
            // controller, keep gives 3, remove gives -1, and a controller with SetNumber 5 gives 5
            // either way.
            if (null != compositeSessionContainerController)
            {
                return compositeSessionContainerController.SetNumber;
            }

            if (!removeContainerAssociation)
            {
                return currentAssociatedContainerSetNumber;
            }

            return ContainerAssociationNone;
        }

        /// <summary>
        /// Gets the no association container string.
        /// </summary>
        /// <returns></returns>
        protected virtual string GetNoAssociationContainerShortcutText()
        {
            return string.Empty;
        }

        /// <summary>
        /// Notifies the should retrieve data changed.
        /// </summary>
        protected virtual void NotifyShouldRetrieveDataChanged()
        {
        }

        /// <summary>
        /// Called when [container changed command].
        /// </summary>
        /// <param name="containerIdentifier"></param>
        protected virtual void OnContainerChangedCommand(CompositeSessionContainerIdentifier containerIdentifier)
        {
            // if you action the container changed command you need to override the method that handles it
        }

        /// <summary>
        /// Called when [initialized].
        /// </summary>
        protected virtual void OnInitialised()
        {
        }

        /// <summary>
        /// Called when [toggle locked to association command].
        /// </summary>
        protected virtual void OnToggleLockedToAssociationCommand()
        {
            // if you action the toggle locked to association command, you need to override the method that handles it
        }

        /// <summary>
        /// Processes the model.
        /// </summary>
        protected virtual void ProcessModel()
        {
            // This goes through the setter, which writes back to the Model only when the value
            // differs.
            IsLockedToCurrentAssociation = this.Model.IsLockedToCurrentAssociation;
        }

        /// <summary>
        /// Sets the icon.
        /// </summary>
        /// <param name="color">The color.</param>
        protected virtual void SetIcon(AtlasColor color)
        {
            // no-op
        }
        #endregion


        #region Event Handlers

        private void ExecuteContainerChangedCommand(CompositeSessionContainerIdentifier instanceIdentifier)
        {
            OnContainerChangedCommand(instanceIdentifier);
        }

        private void ExecuteCopyDisplay()
        {
            this.SignalBus.Send(new CopyDisplay((Display)this.Model));
        }
        private void ExecuteToggleLockedToAssociationCommand()
        {
            OnToggleLockedToAssociationCommand();
        }

        /// <summary>
        /// Handles the scope identity changed.
        /// </summary>
        private void HandleScopeIdentityChanged()
        {
            // to cater for when identities are null
            if (null == this.Model || null == ScopeIdentity)
            {
                // Happens when ScopeIdentity is assigned before SetModel; there is nothing to sync
                // yet.
                return;
            }

            // identities arent changed
            if (ScopeIdentity.Identity == this.Model.Identity && ScopeIdentity.ParentIdentity == this.Model.ParentIdentity)
            {
                // Matching identities mean no Model write and no WindowMoved signal.
                return;
            }

            this.Model.Identity = ScopeIdentity.Identity;
            this.Model.ParentIdentity = ScopeIdentity.ParentIdentity;

            // Sent only after the Model carries the new identities.
            SignalBus.Send(new WindowMoved(ScopeIdentity));
        }

        private void PasteDisplay(Display display)
        {
            // The clone receives this view model's ScopeIdentity.Identity, so Initialise must have
            // run before pasting.
            var cloned = display.Clone(ScopeIdentity.Identity);
            // A title "Speed" becomes "Speed(Copy)", with no space. Pasting a copy appends the
            // suffix again.
            cloned.Title = $"{cloned.Title}(Copy)";

            this.SignalBus.Send(new PasteDisplay(cloned));
        }
        #endregion
    }
}
