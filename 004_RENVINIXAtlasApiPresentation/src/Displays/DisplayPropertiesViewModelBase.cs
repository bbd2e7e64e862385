/*
 * Property-grid view model base for displays. It attaches to one display view model and re-raises
 * that view model's property changes, and workbook-wide display property signals, as its own
 * notifications. Edits and the global/local value commands are routed to the display property
 * service. SetDisplayViewModel is the entry point: members that read DisplayViewModel (Title,
 * TitleBarVisible, GetPropertyLevel, GetProperties, Reset) need a view model to be attached first.
 * On attach, the current title and title-bar visibility are captured as the defaults Reset
 * restores, and Clear detaches only for a matching parent identifier. The generic subclass also
 * keeps the attached view model cast to T.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Runtime.CompilerServices;
using System.Windows.Media;
using RENVINIX.Atlas.Api.Extensions;
using RENVINIX.Atlas.Api.Model;
using RENVINIX.Atlas.Api.Presentation.Commands;
using RENVINIX.Atlas.Api.Presentation.Properties;
using RENVINIX.Atlas.Api.Presentation.ViewModels;
using RENVINIX.Atlas.Api.Presentation.Workbooks;
using RENVINIX.Atlas.Api.Core.Signals;

namespace RENVINIX.Atlas.Api.Presentation.Displays
{
    /// <summary>
    /// Keeps a typed reference to the attached view model, so subclasses can use members beyond
    /// IDisplayViewModel without casting.
    /// </summary>
    public abstract class DisplayPropertiesViewModelBase<T> : DisplayPropertiesViewModelBase
    {
        protected T ViewModel;

        protected DisplayPropertiesViewModelBase(
            IDisplayPropertyService displayPropertyService,
            IWorkbookService workbookService,
            ISignalBus signalBus)
            : base(displayPropertyService, workbookService, signalBus)
        {
        }

        /// <summary>
        /// Resolves the signal bus from the service locator, for callers that cannot supply one.
        /// </summary>
        protected DisplayPropertiesViewModelBase(
            IDisplayPropertyService displayPropertyService,
            IWorkbookService workbookService)
            : base(displayPropertyService, workbookService, ServiceLocator.Resolve<ISignalBus>())
        {
        }

        /// <inheritdoc />
        public override void SetDisplayViewModel(IDisplayViewModel displayViewModel)
        {
            // Assigned before the base call because the base may run the virtual SyncDefaultValues
            // and raise DisplayViewModelChanged, and overrides or listeners may read ViewModel at
            // that point. The cast throws if the view model is not a T, and it runs even when the
            // base sees the same instance and does nothing.
            ViewModel = (T)displayViewModel;
            base.SetDisplayViewModel(displayViewModel);
        }
    }

    public abstract class DisplayPropertiesViewModelBase : PropertiesViewModelBase, IDisplayPropertiesViewModel
    {
        private readonly IDisplayPropertyService displayPropertyService;
        protected readonly IWorkbookService WorkbookService;
        /// <summary>
        /// Captured by SyncDefaultValues. Clear leaves it as it was and resets only defaultTitle.
        /// </summary>
        private bool defaultTitleBarVisible;
        protected readonly FontFamilyConverter FontFamilyConverter = new();
        /// <summary>
        /// Starts at the resource default, so Reset has a title to restore before any view model
        /// has been synced.
        /// </summary>
        private string defaultTitle = Resources.DefaultTitleText;

        protected DisplayPropertiesViewModelBase(
            IDisplayPropertyService displayPropertyService,
            IWorkbookService workbookService,
            ISignalBus signalBus)
            : base(signalBus, displayPropertyService.ClipboardService, displayPropertyService.CloneService)
        {
            this.displayPropertyService = displayPropertyService;
            WorkbookService = workbookService;

            // Each command pairs an execute handler with a can-execute check, and all four take
            // the IAtlasPropertyModel passed as the command parameter.
            MakeGlobalValueCommand = new DelegateCommand<IAtlasPropertyModel>(
                ExecuteMakeGlobalValueCommand, CanExecuteMakeGlobalValueCommand);
            ForceGlobalValueCommand = new DelegateCommand<IAtlasPropertyModel>(
                ExecuteForceGlobalValueCommand, CanExecuteForceGlobalValueCommand);
            ClearGlobalValueCommand = new DelegateCommand<IAtlasPropertyModel>(
                ExecuteClearGlobalValueCommand, CanExecuteClearGlobalValueCommand);
            ClearLocalValueCommand = new DelegateCommand<IAtlasPropertyModel>(
                ExecuteClearLocalValueCommand, CanExecuteClearLocalValueCommand);

            // Workbook-level display property changes are re-raised as this view model's own
            // notifications. The subscription is registered into Disposables alongside the base
            // class's other disposables.
            SignalBus.Subscribe<WorkbookDisplayPropertyChanged>(
                Disposables, HandleWorkbookDisplayPropertyChanged);
        }

        protected DisplayPropertiesViewModelBase(
            IDisplayPropertyService displayPropertyService,
            IWorkbookService workbookService)
            : this(displayPropertyService, workbookService, ServiceLocator
                .Resolve<ISignalBus>())
        {
        }

        public event EventHandler DisplayViewModelChanged;

        /// <summary>
        /// Browsable(false) keeps this and the other bookkeeping members below out of property-grid
        /// listings.
        /// </summary>
        [Browsable(false)]
        public virtual IDisplayViewModel DisplayViewModel { get; private set; }

        /// <inheritdoc />
        protected override string IdentifierString => "98366ED3-2A68-45DC-94BD-283DCE4E084F";

        [Browsable(false)]
        public bool IsActive { get; set; }

        [Browsable(false)]
        public PropertyLevel MinimumPropertyLevel { get; set; }

        /// <inheritdoc />
        public override PropertyLevel GetPropertyLevel(string propertyName)
        {
            // Levels are looked up per display instance, so this needs an attached view model.
            return displayPropertyService.GetPropertyLevel(DisplayViewModel.Display, propertyName);
        }

        public virtual void SetDisplayViewModel(IDisplayViewModel displayViewModel)
        {
            // Attaching the same instance again does nothing: handlers stay as they are, defaults
            // are not re-captured and no events are raised.
            if (DisplayViewModel != displayViewModel)
            {
                if (DisplayViewModel != null)
                {
                    // Unhooking first stops a replaced view model from still pushing its
                    // notifications into this one.
                    DisplayViewModel.PropertyChanged -= SyncProperty;
                }

                DisplayViewModel = displayViewModel;

                if (DisplayViewModel != null)
                {
                    DisplayViewModel.PropertyChanged += SyncProperty;
                }

                // Default values are taken from the newly attached view model before listeners are
                // told. Reset later restores these captured values. With a null view model they are
                // left as they were.
                if (DisplayViewModel != null)
                {
                    SyncDefaultValues();
                }

                // An empty property name is the INotifyPropertyChanged convention for "all
                // properties changed", which fits here because every value now comes from a
                // different view model.
                NotifyPropertyChanged(string.Empty);

                // Raised even when the new view model is null.
                DisplayViewModelChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public void Clear(Guid parentInstanceIdentifier)
        {
            // Only the owner identified by parentInstanceIdentifier can detach. With no view model
            // attached, or a different InstanceIdentifier, nothing changes.
            if (DisplayViewModel is not { } viewModel || viewModel.InstanceIdentifier != parentInstanceIdentifier)
            {
                return;
            }

            // Like SetDisplayViewModel, this removes the SyncProperty handler from the old view
            // model.
            viewModel.PropertyChanged -= SyncProperty;
            DisplayViewModel = null;

            // Only DisplayViewModelChanged is raised here. No property change notification
            // follows, unlike in SetDisplayViewModel.
            DisplayViewModelChanged?.Invoke(this, EventArgs.Empty);

            defaultTitle = Resources.DefaultTitleText;
        }

        public override bool GetPropertyCanMakeGlobal(string propertyName)
        {
            // Title is refused here before the base is asked, so it stays a per-display value.
            if (propertyName == nameof(Title))
            {
                return false;
            }

            return base.GetPropertyCanMakeGlobal(propertyName);
        }

        protected override Type GetModelType()
        {
            // Uses the runtime type, so property metadata is read from the concrete subclass
            // rather than this base.
            return GetType();
        }

        protected override IEnumerable<ModelProperty> GetProperties()
        {
            // Assumes the display is an EntityBase; any other display type fails the cast.
            return ((EntityBase)DisplayViewModel.Display).Properties;
        }

        protected virtual void Reset()
        {
            // Restores the values captured by the last SyncDefaultValues. Before any capture,
            // these are the resource title and false.
            ResetTitle();
            ResetTitleBarVisible();
        }

        protected virtual void ResetTitle()
        {
            DisplayViewModel.Title = defaultTitle;
        }

        protected virtual void ResetTitleBarVisible()
        {
            DisplayViewModel.TitleBarVisible = defaultTitleBarVisible;
        }

        protected override void SetProperties(List<ModelProperty> modelProperties)
        {
            DisplayViewModel.SetDisplayProperties(modelProperties);
        }

        protected bool SetPropertyValue<TValueType>(TValueType oldValue, TValueType newValue,
            Action<TValueType> setProperty, [CallerMemberName] string key = "")
        {
            // Setting TitleBarVisible from true to true returns false and leaves the view model
            // untouched, and so does any change while the display is not selected. Equality uses
            // object.Equals, so null equals null.
            if (Equals(oldValue, newValue) || !DisplayViewModel.IsSelected)
            {
                return false;
            }

            setProperty.Invoke(newValue);
            return true;
        }

        /// <summary>
        /// An override that captures more defaults must still call this base method, or Reset would
        /// restore stale title and title-bar values.
        /// </summary>
        protected virtual void SyncDefaultValues()
        {
            defaultTitle = DisplayViewModel.Title;
            defaultTitleBarVisible = DisplayViewModel.TitleBarVisible;
        }

        private bool CanExecuteClearGlobalValueCommand(IAtlasPropertyModel propertyModel)
        {
            if (propertyModel == null || propertyModel.IsValueReadOnly)
            {
                return false;
            }

            // A Target that is an IEnumerable stands for several objects. Clearing a global value
            // is offered only for a single target whose property level is currently Global.
            return !(propertyModel.Target is IEnumerable) &&
                   ((IDisplayPropertiesViewModel)propertyModel.Target).GetPropertyLevel(propertyModel.Name) ==
                   PropertyLevel.Global;
        }

        private bool CanExecuteClearLocalValueCommand(IAtlasPropertyModel propertyModel)
        {
            // The property named "Name" can never have its local value cleared.
            if (propertyModel == null || propertyModel.IsValueReadOnly || propertyModel.Name == "Name")
            {
                return false;
            }

            return !(propertyModel.Target is IEnumerable) &&
                   ((IDisplayPropertiesViewModel)propertyModel.Target).GetPropertyLevel(propertyModel.Name) ==
                   PropertyLevel.Local;
        }

        private bool CanExecuteForceGlobalValueCommand(IAtlasPropertyModel propertyModel)
        {
            // Unlike MakeGlobal, this does not require the property to be non-global, so it can be
            // offered for a value that is already Global.
            return propertyModel != null && !propertyModel.IsValueReadOnly &&
                   !(propertyModel.Target is IEnumerable)
                   && GetPropertyCanMakeGlobal(propertyModel.Name);
        }

        private bool CanExecuteMakeGlobalValueCommand(IAtlasPropertyModel propertyModel)
        {
            // Null is checked first so that GetPropertyCanMakeGlobal never receives a null model.
            return propertyModel != null && GetPropertyCanMakeGlobal(propertyModel.Name) &&
                   PropertyModelIsAssignableAndNotGlobal(propertyModel);
        }

        private void ExecuteClearGlobalValueCommand(IAtlasPropertyModel propertyModel)
        {
            // Global values are cleared by the display's DisplayType, whereas local values are
            // cleared on the display instance.
            if (propertyModel.Target is not IEnumerable)
            {
                var baseTarget = (DisplayPropertiesViewModelBase)propertyModel.Target;
                displayPropertyService.ClearGlobalValue(baseTarget.DisplayViewModel.Display.DisplayType, propertyModel.Name);
                return;
            }

            // Array targets are cast to object[], and each element must be a
            // DisplayPropertiesViewModelBase or the foreach cast throws.
            foreach (DisplayPropertiesViewModelBase baseTarget in (object[])propertyModel.Target)
            {
                displayPropertyService.ClearGlobalValue(baseTarget.DisplayViewModel.Display.DisplayType,
                    propertyModel.Name);
            }
        }

        private void ExecuteClearLocalValueCommand(IAtlasPropertyModel propertyModel)
        {
            if (propertyModel.Target is not IEnumerable)
            {
                var baseTarget = (DisplayPropertiesViewModelBase)propertyModel.Target;
                // Clears the value on this one display instance, not on its type.
                displayPropertyService.ClearLocalValue(baseTarget.DisplayViewModel.Display, propertyModel.Name);
                return;
            }

            foreach (DisplayPropertiesViewModelBase baseTarget in (object[])propertyModel.Target)
            {
                displayPropertyService.ClearLocalValue(baseTarget.DisplayViewModel.Display, propertyModel.Name);
            }
        }

        private void ExecuteForceGlobalValueCommand(IAtlasPropertyModel propertyModel)
        {
            // There is no array branch here, so the target must be a single
            // IDisplayPropertiesViewModel.
            displayPropertyService.ForceGlobalValue((IDisplayPropertiesViewModel)propertyModel.Target,
                propertyModel.Name);
        }

        private void ExecuteMakeGlobalValueCommand(IAtlasPropertyModel propertyModel)
        {
            displayPropertyService.MakeGlobalValue((IDisplayPropertiesViewModel)propertyModel.Target,
                propertyModel.Name);
        }

        private void HandleWorkbookDisplayPropertyChanged(WorkbookDisplayPropertyChanged obj)
        {
            // Re-raises the changed property name so that bindings on this view model refresh.
            NotifyPropertyChanged(obj.Data.PropertyName);
        }

        private static bool PropertyModelIsAssignableAndNotGlobal(IAtlasPropertyModel propertyModel)
        {
            return propertyModel != null && !propertyModel.IsValueReadOnly &&
                   !(propertyModel.Target is IEnumerable) &&
                   ((IDisplayPropertiesViewModel)propertyModel.Target).GetPropertyLevel(propertyModel.Name) !=
                   PropertyLevel.Global;
        }

        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryGeneral), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.DisplayPropertyNameTitle), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.DisplayPropertyDescriptionTitle), typeof(Resources))]
        [Display(Order = 0)]
        public virtual string Title
        {
            get => DisplayViewModel.Title;
            set
            {
                // Null, empty or whitespace titles are ignored silently, and the previous title
                // stays.
                if (string.IsNullOrWhiteSpace(value))
                {
                    return;
                }

                // Goes through SetPropertyValue, so the title changes only while the display is
                // selected and the value differs.
                SetPropertyValue(Title, value,
                    x => DisplayViewModel.Title = x);
            }
        }

        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryGeneral), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.DisplayPropertyTitleBarVisibleName), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.DisplayPropertyTitleBarVisibleDescription), typeof(Resources))]
        [Display(Order = 1)]
        public bool TitleBarVisible
        {
            get => DisplayViewModel.TitleBarVisible;
            // The bool result is discarded and no notification is raised here; any change notice
            // arrives from the view model through SyncProperty.
            set => SetPropertyValue(TitleBarVisible, value,
                x => DisplayViewModel.TitleBarVisible = x);
        }
        private void SyncProperty(object sender, PropertyChangedEventArgs e)
        {
            // Forwards each property name unchanged, so a view model property maps to the property
            // of the same name here.
            NotifyPropertyChanged(e.PropertyName);
        }
    }
}
