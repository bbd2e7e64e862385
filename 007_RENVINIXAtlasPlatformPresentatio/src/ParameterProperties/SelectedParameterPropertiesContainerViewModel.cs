/*
 * Keeps the list of per-parameter property view models that a parameter properties grid shows, and
 * rebuilds it when the selection it follows changes. Selection updates come from the active
 * display's parameter set provider, from the Initialise overloads and from other windows' title
 * signals. Each of these is posted to a throttle, whose callback builds the view models, sends a
 * new window title and picks a sort comparer. The propertyLevel-only Initialise caches the active
 * display's parameter properties view name, and a display's provider is adopted only when its view
 * name matches that cached name. Grid commands for global, local and primary-synced values act on
 * a property model's Target, which is either one view model or an array of them, and hand the
 * change to the parameter property service.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Core;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Data;
using RENVINIX.Atlas.Api.Data.Parameters;
using RENVINIX.Atlas.Api.Model;
using RENVINIX.Atlas.Api.Presentation.Commands;
using RENVINIX.Atlas.Api.Presentation.Displays;
using RENVINIX.Atlas.Api.Presentation.ParameterProperties;
using RENVINIX.Atlas.Api.Presentation.Signals;
using RENVINIX.Atlas.Api.Presentation.ViewModels;
using RENVINIX.Atlas.Api.Presentation.Views;
using RENVINIX.Atlas.Api.Presentation.Workbooks;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.AtlasPropertyGrid;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Properties;
using RENVINIX.Atlas.Platform.Presentation.Wpf.UserControls.PropertyGrid;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.ParameterProperties
{
    /// <summary>
    /// T is the concrete view model type that the factory builds for each parameter controller. The
    /// base class sees these through GetModelType and GetProperties, and grid edits come back
    /// through SetProperties.
    /// </summary>
    internal class SelectedParameterPropertiesContainerViewModel<T> : PropertiesViewModelBase, ISelectedParameterPropertiesContainerViewModel<T>
        where T : class, ISelectedParameterPropertiesViewModel
    {
        // In an attempt to avoid problems due to universal sync contexts running before the UI thread is made, queue property grid updates (and thus ensure they happen after coming out of a splash-screen boot.)
        private const int ThrottledDelayMs = 20;

        private readonly IActiveDisplayManager activeDisplayManager;
        /// <summary>
        /// Every selection update goes through Post. The factory binds the throttle to
        /// ExecuteThrottle with the ThrottledDelayMs delay, so the view models are rebuilt in the
        /// throttle callback rather than in the caller.
        /// </summary>
        private readonly IInvalidateThrottle<IReadOnlyList<IParameterController>> invalidateThrottle;
        private readonly ILogger logger;
        private readonly IModelController modelController;
        private readonly IParameterControllerFactory parameterControllerFactory;
        private readonly IParameterPropertyService parameterPropertyService;
        private readonly ISelectedParameterPropertiesViewModelFactory selectedParameterPropertyViewModelFactory;
        private readonly IWorkbookService workbookService;

        /// <summary>
        /// Identity stamped on every SetToolWindowTitle signal this class sends.
        /// HandleToolWindowTitleChanged compares incoming signals against it and ignores matches.
        /// </summary>
        private readonly string parameterPropertiesViewType = typeof(ISelectedParameterPropertiesContainerView).Name;
        /// <summary>
        /// Captured from the active display by the propertyLevel-only Initialise.
        /// SetParameterSetProvider adopts only a display whose ParameterPropertiesViewName equals
        /// this value, so while it is null, only displays with a null name match.
        /// </summary>
        private string associatedParameterPropertiesViewName;
        /// <summary>
        /// Level from the latest Initialise or SwitchParameterControllers. It only feeds the window
        /// title, where Global forces the global scope name.
        /// </summary>
        private PropertyLevel currentPropertyLevel;
        /// <summary>
        /// Provider of the followed display. It stays null until SetParameterSetProvider finds a
        /// matching display, and while it is null the display-changed and title-signal handlers
        /// return early.
        /// </summary>
        private IParameterSetProvider parameterSetProvider;

        public SelectedParameterPropertiesContainerViewModel(ILogger logger, ISignalBus signalBus, IWorkbookService workbookService,
            IModelController modelController, IActiveDisplayManager activeDisplayManager, IInvalidateThrottleFactory invalidateThrottleFactory,
            IParameterPropertyService parameterPropertyService, IParameterControllerFactory parameterControllerFactory, 
            ISelectedParameterPropertiesViewModelFactory selectedParameterPropertyViewModelFactory) 
            : base(signalBus, parameterPropertyService.ClipboardService, parameterPropertyService.CloneService)
        {
            this.logger = logger;
            this.workbookService = workbookService;
            this.activeDisplayManager = activeDisplayManager;
            this.selectedParameterPropertyViewModelFactory = selectedParameterPropertyViewModelFactory;

            this.modelController = modelController;
            this.parameterPropertyService = parameterPropertyService;
            this.parameterControllerFactory = parameterControllerFactory;

            // The throttle is created before any event subscription, because every selection
            // handler posts to it.
            this.invalidateThrottle = invalidateThrottleFactory.Create<IReadOnlyList<IParameterController>>(this.ExecuteThrottle, TimeSpan.FromMilliseconds(ThrottledDelayMs));
            this.MakeGlobalValueCommand = new DelegateCommand<IAtlasPropertyModel>(this.ExecuteMakeGlobalValueCommand,
                this.CanExecuteMakeGlobalValueCommand);
            this.ForceGlobalValueCommand = new DelegateCommand<IAtlasPropertyModel>(this.ExecuteForceGlobalValueCommand,
                this.CanExecuteForceGlobalValueCommand);
            this.ClearGlobalValueCommand = new DelegateCommand<IAtlasPropertyModel>(this.ExecuteClearGlobalValueCommand,
                this.CanExecuteClearGlobalValueCommand);
            this.ClearLocalValueCommand = new DelegateCommand<IAtlasPropertyModel>(this.ExecuteClearLocalValueCommand,
                this.CanExecuteClearLocalValueCommand);
            this.SyncToPrimaryCommand = new DelegateCommand<IAtlasPropertyModel>(this.ExecuteSyncToPrimaryCommand,
                this.CanExecuteSyncToPrimaryCommand);

            // Starts as an empty list so the NameChanged loops, GetProperties and GetModelType
            // work before any selection arrives.
            this.SelectedParameterPropertiesViewModels = new List<T>();

            // Display manager handlers are removed again in OnDisposeManagedResources. The signal
            // subscription is instead kept in Disposables.
            this.SubscribeToActiveDisplayManagerEvents();

            // Signals
            this.SubscribeToSignals();
        }

        // This property is used by PersistencePolicy to generate a unique persistence identifier
        protected override string IdentifierString
        {
            get { return "D5C51393-B405-4AB1-A2A9-AB77E061FE7B"; }
        }

        /// <summary>
        /// The list is replaced as a whole and not edited in place. Each replacement is bracketed
        /// by NameChanged unsubscribe and subscribe calls so the handlers follow the current list.
        /// </summary>
        public IList<T> SelectedParameterPropertiesViewModels { get; private set; }
        public ISortComparer SortComparer { get; set; }

        /// <summary>
        /// Follows the active display by caching its view name and then trying to attach to its
        /// provider, which posts the provider's current selection. If there is no active display or
        /// no match here, HandleActiveDisplayChanged will not attach later, because it needs a
        /// provider already set.
        /// </summary>
        public void Initialise(PropertyLevel propertyLevel)
        {
            this.logger.Trace("SelectedParameterPropertiesContainerViewModel Initialise()");

            this.currentPropertyLevel = propertyLevel;

            IDisplayViewModel activeDisplay = this.activeDisplayManager.GetActiveDisplay();
            this.associatedParameterPropertiesViewName = activeDisplay?.ParameterPropertiesViewName;

            this.SetParameterSetProvider();
        }

        /// <summary>
        /// Builds controllers for the given parameters in the current workbook and the active
        /// display's scope, then posts them, so the grid changes only when the throttle fires. No
        /// parameter set provider is attached by this overload.
        /// </summary>
        public void Initialise(PropertyLevel propertyLevel, IList<IParameter> parameters)
        {
            this.logger.Trace("SelectedParameterPropertiesContainerViewModel Initialise(Parameters)");

            this.currentPropertyLevel = propertyLevel;

            IReadOnlyList<IParameterController> parameterControllers = this.CreateParameterControllers(parameters);
            this.invalidateThrottle.Post(parameterControllers);
        }

        /// <summary>
        /// Posts the caller's controllers unchanged. No controllers are created and no provider is
        /// attached.
        /// </summary>
        public void Initialise(PropertyLevel propertyLevel, IList<IParameterController> parametersControllers)
        {
            this.logger.Trace("SelectedParameterPropertiesContainerViewModel Initialise(ParameterControllers)");

            this.currentPropertyLevel = propertyLevel;

            IReadOnlyList<IParameterController> parameterControllers = (IReadOnlyList<IParameterController>)parametersControllers;
            this.invalidateThrottle.Post(parameterControllers);

        }

        /// <summary>
        /// Swaps the selection at once, bypassing the throttle, and returns the previous level and
        /// controllers through the out parameters. Unlike SetSelectedParameterPropertiesViewModels,
        /// it sends no title signal, sets no sort comparer and raises no property change.
        /// </summary>
        public IReadOnlyCollection<ISelectedParameterPropertiesViewModel> SwitchParameterControllers(PropertyLevel propertyLevel, 
            IReadOnlyCollection<IParameterController> parametersControllers, out PropertyLevel previousPropertyLevel, 
            out IReadOnlyCollection<IParameterController> previousParametersControllersSelection)
        {
            this.logger.Trace("SelectedParameterPropertiesContainerViewModel Initialise(ParameterControllers)");

            previousPropertyLevel = this.currentPropertyLevel;
            // ToList snapshots the old controllers before the list is replaced, so the returned
            // selection is independent of the new one.
            previousParametersControllersSelection = this.SelectedParameterPropertiesViewModels.Select(vm => vm.ParameterController).ToList();

            this.currentPropertyLevel = propertyLevel;

            // Must run while the old list is still assigned; otherwise the old view models would
            // keep raising HandleParameterNameChanged.
            this.UnsubscribeFromParameterPropertyEvents();

            // Controllers whose IsAvailable is false are dropped, so the result can be shorter
            // than the input. For example, three controllers with one unavailable yield two view
            // models.
            var unreleasedParameterControllers = parametersControllers.Where(c => c.IsAvailable).ToList();
            List<T> parameterPropertiesViewModels = new List<T>(unreleasedParameterControllers.Count);
            foreach (IParameterController parameterController in unreleasedParameterControllers)
            {
                T parameterPropertiesViewModel = this.selectedParameterPropertyViewModelFactory.Create<T>(parameterController);
                parameterPropertiesViewModels.Add(parameterPropertiesViewModel);
            }

            this.SelectedParameterPropertiesViewModels = parameterPropertiesViewModels;

            this.SubscribeToParameterPropertyEvents();

            return parameterPropertiesViewModels;
        }

        /// <summary>
        /// The container reports Default for every property. Per-property levels are read from each
        /// selected view model by the command checks instead.
        /// </summary>
        public override PropertyLevel GetPropertyLevel(string propertyName)
        {
            return PropertyLevel.Default;
        }

        /// <summary>
        /// The grid's model type is the runtime type of the first selected view model. It falls
        /// back to IParameterController when nothing is selected.
        /// </summary>
        protected override Type GetModelType()
        {
            object selectedObject = SelectedParameterPropertiesViewModels.FirstOrDefault();

            Type modelType = selectedObject?.GetType() ?? typeof(IParameterController);

            return modelType;
        }

        /// <summary>
        /// Properties come from the first selected controller's model only; other selected view
        /// models add none here. An empty selection gives an empty sequence.
        /// </summary>
        protected override IEnumerable<ModelProperty> GetProperties()
        {
            var propertiesViewModel = this.SelectedParameterPropertiesViewModels.FirstOrDefault();
            if (propertiesViewModel == null)
                return Enumerable.Empty<ModelProperty>();

            IEnumerable<ModelProperty> properties = propertiesViewModel.ParameterController.Model.Properties;

            return properties;
        }

        /// <summary>
        /// Removes the handlers that were added with += to the provider, the display manager and
        /// the selected view models. The signal subscription was registered in Disposables instead.
        /// </summary>
        protected override void OnDisposeManagedResources()
        {
            this.logger.Trace("SelectedParameterPropertiesContainerViewModel Dispose()");

            this.UnsubscribeFromParameterSetProviderEvents();
            this.UnsubscribeFromActiveDisplayManagerEvents();
            this.UnsubscribeFromParameterPropertyEvents();

            base.OnDisposeManagedResources();
        }

        /// <summary>
        /// Removes the current provider's handlers, then tries to attach to the active display. If
        /// that display does not match, the field keeps its previous reference with no handlers
        /// attached.
        /// </summary>
        protected virtual void ResetParameterSetProvider()
        {
            this.UnsubscribeFromParameterSetProviderEvents();
            this.SetParameterSetProvider();
        }

        /// <summary>
        /// Grid edits are pushed to every selected view model, so a multi-selection changes all of
        /// them together.
        /// </summary>
        protected override void SetProperties(List<ModelProperty> modelProperties)
        {
            foreach (var selectedParameterPropertiesViewModel in this.SelectedParameterPropertiesViewModels)
                selectedParameterPropertiesViewModel.SetProperties(modelProperties);
        }

        #region Command handlers

        /// <summary>
        /// Enabled only for a single selected view model whose property is at Global level. An
        /// IEnumerable Target, that is any multi-selection, returns false here.
        /// </summary>
        private bool CanExecuteClearGlobalValueCommand(IAtlasPropertyModel propertyModel)
        {
            if (propertyModel == null || propertyModel.IsValueReadOnly)
                return false;

            if (propertyModel.Target is IEnumerable)
                return false;
            
            ISelectedParameterPropertiesViewModel selectedParameterPropertiesViewModel = (ISelectedParameterPropertiesViewModel)propertyModel.Target;
            var propertyLevel = selectedParameterPropertiesViewModel.GetPropertyLevel(propertyModel.Name);
            bool isGlobal = propertyLevel == PropertyLevel.Global;

            return isGlobal;
        }

        /// <summary>
        /// Disabled for the Name property. For one target it is enabled when that target's level is
        /// Primary. For an array it is enabled as soon as any element is Primary, so levels
        /// [Global, Primary] enable it.
        /// </summary>
        private bool CanExecuteClearLocalValueCommand(IAtlasPropertyModel propertyModel)
        {
            if (propertyModel == null || propertyModel.IsValueReadOnly || propertyModel.Name == "Name")
                return false;

            if (!(propertyModel.Target is IEnumerable))
            {
                ISelectedParameterPropertiesViewModel selectedParameterPropertiesViewModel = (ISelectedParameterPropertiesViewModel)propertyModel.Target;
                var propertyLevel = selectedParameterPropertiesViewModel.GetPropertyLevel(propertyModel.Name);
                bool isPrimary = propertyLevel == PropertyLevel.Primary;

                return isPrimary;
            }

            foreach (object selectedObject in (object[])propertyModel.Target)
            {
                ISelectedParameterPropertiesViewModel selectedParameterPropertiesViewModel = (ISelectedParameterPropertiesViewModel)selectedObject;
                var propertyLevel = selectedParameterPropertiesViewModel.GetPropertyLevel(propertyModel.Name);
                bool isPrimary = propertyLevel == PropertyLevel.Primary;

                if (isPrimary)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Unlike MakeGlobal, this does not look at the current level, so it stays enabled when the
        /// value is already global.
        /// </summary>
        private bool CanExecuteForceGlobalValueCommand(IAtlasPropertyModel propertyModel)
        {
            return propertyModel != null
                   && !propertyModel.IsValueReadOnly
                   && this.GetPropertyCanMakeGlobal(propertyModel.Name);
        }

        /// <summary>
        /// Requires that no target has the property at Global level, and also that the base class's
        /// GetPropertyCanMakeGlobal check passes for the property name.
        /// </summary>
        private bool CanExecuteMakeGlobalValueCommand(IAtlasPropertyModel propertyModel)
        {
            return this.PropertyModelIsAssignableAndNotGlobal(propertyModel)
                   && this.GetPropertyCanMakeGlobal(propertyModel.Name);
        }

        private bool CanExecuteSyncToPrimaryCommand(IAtlasPropertyModel propertyModel)
        {
            if (propertyModel == null || propertyModel.IsValueReadOnly || propertyModel.Name == "Name")
                return false;

            // We need to have at least two items selected to be able to have a primary to sync to
            if (!(propertyModel.Target is IEnumerable))
                return false;

            // One pass over the array does several things. The first controller's name becomes the
            // reference, and any different name disables the command. The last IsPrimary
            // controller is kept, and hasValue records whether any model holds a value for the
            // property. For example, two 'Speed' controllers, one primary and one holding the
            // value, enable it, while 'Speed' with 'Torque' disables it.
            var hasValue = false;
            string parameterName = string.Empty;
            IParameterController primaryParameter = null;
            foreach (var target in (object[])propertyModel.Target)
            {
                if (string.IsNullOrEmpty(parameterName))
                {
                    parameterName = ((ISelectedParameterPropertiesViewModel)target).ParameterController.Name;
                }
                if (((ISelectedParameterPropertiesViewModel)target).ParameterController.IsPrimary)
                {
                    primaryParameter = ((ISelectedParameterPropertiesViewModel)target).ParameterController;
                }
                if (((ISelectedParameterPropertiesViewModel)target).ParameterController.Name != parameterName)
                    return false;
                if (((ISelectedParameterPropertiesViewModel)target).ParameterController.Model.TryGetValue(propertyModel.Name, out object _))
                {
                    hasValue = true;
                }
            }

            // Both a primary and at least one stored value are needed. A selection with no
            // primary, or none holding the property, stays disabled.
            if (primaryParameter == null)
                return false;

            if (!hasValue)
                return false;

            return true;
        }

        #endregion

        /// <summary>
        /// Every controller shares the current workbook, the active display's scope and the default
        /// colour, and each gets a new model from the model controller. An empty collection gives
        /// an empty list.
        /// </summary>
        private IReadOnlyList<IParameterController> CreateParameterControllers(ICollection<IParameter> parameters)
        {
            List<IParameterController> parameterControllers = new List<IParameterController>(parameters.Count);
            Workbook workbook = this.workbookService.CurrentWorkbook;
            IScopeIdentity scope = this.activeDisplayManager.GetActiveDisplayScopeIdentity();
            foreach (IParameter parameter in parameters)
            {
                ParameterModel parameterModel = this.modelController.CreateParameterModel(parameter);
                IParameterController parameterController = this.parameterControllerFactory.Create(parameter, scope,
                    this.modelController, default(AtlasColor), workbook, parameterModel, null);
                parameterControllers.Add(parameterController);
            }

            return parameterControllers;
        }

        /// <summary>
        /// Clears by controller identifier and property name, with one service call per target when
        /// Target is an array.
        /// </summary>
        private void ExecuteClearGlobalValueCommand(IAtlasPropertyModel propertyModel)
        {
            if (!(propertyModel.Target is IEnumerable))
            {
                ISelectedParameterPropertiesViewModel parameterPropertiesViewModel = (ISelectedParameterPropertiesViewModel)propertyModel.Target;
                this.parameterPropertyService.ClearGlobalValue(parameterPropertiesViewModel.ParameterController.Identifier, propertyModel.Name);
            }
            else
            {
                foreach (object item in (object[])propertyModel.Target)
                {
                    ISelectedParameterPropertiesViewModel parameterPropertiesViewModel = (ISelectedParameterPropertiesViewModel)item;
                    this.parameterPropertyService.ClearGlobalValue(parameterPropertiesViewModel.ParameterController.Identifier, propertyModel.Name);
                }
            }
        }

        /// <summary>
        /// Clears on each target's model, using the grid's value type and property name, with one
        /// call per target.
        /// </summary>
        private void ExecuteClearLocalValueCommand(IAtlasPropertyModel propertyModel)
        {
            if (!(propertyModel.Target is IEnumerable))
            {
                ISelectedParameterPropertiesViewModel parameterPropertiesViewModel = (ISelectedParameterPropertiesViewModel)propertyModel.Target;
                this.parameterPropertyService.ClearLocalValue(parameterPropertiesViewModel.ParameterController.Model,
                    propertyModel.ValueType, propertyModel.Name);
            }
            else
            {
                foreach (object item in (object[])propertyModel.Target)
                {
                    ISelectedParameterPropertiesViewModel parameterPropertiesViewModel = (ISelectedParameterPropertiesViewModel)item;
                    this.parameterPropertyService.ClearLocalValue(parameterPropertiesViewModel.ParameterController.Model,
                        propertyModel.ValueType, propertyModel.Name);
                }
            }
        }

        /// <summary>
        /// Forces the global value through each target's controller, one call per target; the
        /// current level is not checked here.
        /// </summary>
        private void ExecuteForceGlobalValueCommand(IAtlasPropertyModel propertyModel)
        {
            if (!(propertyModel.Target is IEnumerable))
            {
                ISelectedParameterPropertiesViewModel parameterPropertiesViewModel = (ISelectedParameterPropertiesViewModel)propertyModel.Target;
                this.parameterPropertyService.ForceGlobalValue(parameterPropertiesViewModel.ParameterController, propertyModel.Name);
            }
            else
            {
                foreach (object item in (object[])propertyModel.Target)
                {
                    ISelectedParameterPropertiesViewModel parameterPropertiesViewModel = (ISelectedParameterPropertiesViewModel)item;
                    this.parameterPropertyService.ForceGlobalValue(parameterPropertiesViewModel.ParameterController, propertyModel.Name);
                }
            }
        }

        /// <summary>
        /// Makes the value global through each target's controller with the grid's value type, one
        /// call per target.
        /// </summary>
        private void ExecuteMakeGlobalValueCommand(IAtlasPropertyModel propertyModel)
        {
            if (!(propertyModel.Target is IEnumerable))
            {
                ISelectedParameterPropertiesViewModel parameterPropertiesViewModel = (ISelectedParameterPropertiesViewModel)propertyModel.Target;
                this.parameterPropertyService.MakeGlobalValue(parameterPropertiesViewModel.ParameterController, propertyModel.ValueType, propertyModel.Name);
            }
            else
            {
                foreach (object item in (object[])propertyModel.Target)
                {
                    ISelectedParameterPropertiesViewModel parameterPropertiesViewModel = (ISelectedParameterPropertiesViewModel)item;
                    this.parameterPropertyService.MakeGlobalValue(parameterPropertiesViewModel.ParameterController, propertyModel.ValueType, propertyModel.Name);
                }
            }
        }

        /// <summary>
        /// Hands all selected models to the service in a single call; the primary is not chosen
        /// here but left to the service, which gets the whole list. OfType skips array elements
        /// that are not view models.
        /// </summary>
        private void ExecuteSyncToPrimaryCommand(IAtlasPropertyModel propertyModel)
        {
            if (!(propertyModel.Target is IEnumerable))
                return; // We need to have at least two items selected to be able to sync to a primary

            IList<ParameterModel> parameterModels = ((object[])propertyModel.Target).OfType<ISelectedParameterPropertiesViewModel>()
                .Select(parameterPropertyViewModel => parameterPropertyViewModel.ParameterController.Model).ToList();

            this.parameterPropertyService.SyncCompareToPrimary(propertyModel.Name, propertyModel.ValueType, parameterModels, true);
        }

        /// <summary>
        /// The throttle callback is the route by which posted controllers reach the displayed list.
        /// </summary>
        private void ExecuteThrottle(IReadOnlyList<IParameterController> parameterControllers)
        {
            this.SetSelectedParameterPropertiesViewModels(parameterControllers);
        }

        /// <summary>
        /// The scope is the global resource text when the level is Global or the display has no
        /// title, and the display title otherwise. With an empty selection the title is prefix
        /// (scope). One 'Speed' gives prefix - Speed (scope), two 'Speed' give prefix - Speed -
        /// multiple (scope), and 'Speed' with 'Torque' give prefix - multiple (scope).
        /// </summary>
        private string GetToolWindowTitle(PropertyLevel minimumPropertyLevel, IList<T> parameterPropertiesViewModels)
        {
            string displayTitle = this.activeDisplayManager.GetActiveDisplayTitle();

            string scopeName = (minimumPropertyLevel == PropertyLevel.Global || string.IsNullOrEmpty(displayTitle))
                ? PresentationResources.ParameterPropertyTitleGlobal : displayTitle;

            switch (parameterPropertiesViewModels.Count)
            {
                case 0:
                    return $"{PresentationResources.ParameterPropertiesTitlePrefix} ({scopeName})";
                    
                case 1:
                    return $"{PresentationResources.ParameterPropertiesTitlePrefix} - {parameterPropertiesViewModels[0].Name} ({scopeName})";
                    
                default:
                    bool allParameterNamesEqual =
                        parameterPropertiesViewModels.All(vm => vm.Name == parameterPropertiesViewModels[0].Name);
                    if (!allParameterNamesEqual)
                    {
                        return $"{PresentationResources.ParameterPropertiesTitlePrefix} - {PresentationResources.ParameterPropertiesMultiple} ({scopeName})";
                    }

                    return
                        $"{PresentationResources.ParameterPropertiesTitlePrefix} - {parameterPropertiesViewModels[0].Name} - {PresentationResources.ParameterPropertiesMultiple} ({scopeName})";
            }
            
        }

        /// <summary>
        /// Does nothing until a provider has been attached. After that, it re-attaches to the new
        /// active display when its view name matches.
        /// </summary>
        private void HandleActiveDisplayChanged(object sender, ScopeIdentityEventArgs e)
        {
            if (this.parameterSetProvider == null)
                return;

            this.ResetParameterSetProvider();
        }

        /// <summary>
        /// Clears the grid at once by applying an empty selection without the throttle. This also
        /// sends the empty-selection title.
        /// </summary>
        private void HandleActiveDisplayRemoved(object sender, EventArgs e)
        {
            this.SetSelectedParameterPropertiesViewModels(new List<IParameterController>());
        }

        /// <summary>
        /// A rename only rebuilds the title from the current list; the view models are kept.
        /// </summary>
        private void HandleParameterNameChanged(object sender, ValueChangedEventArgs<string> e)
        {
            this.SetToolWindowTitle(this.SelectedParameterPropertiesViewModels);
        }

        /// <summary>
        /// ToList snapshots the event's controllers before posting them.
        /// </summary>
        private void HandleParameterSelectionChanged(object sender, ParameterControllersEventArgs e)
        {
            IReadOnlyList<IParameterController> parameterControllers = e.ParameterControllers.ToList();
            this.invalidateThrottle.Post(parameterControllers);
        }

        /// <summary>
        /// Posts the event's collection as it is, without copying.
        /// </summary>
        private void HandleSessionParameterSelectionChanged(object sender, ParameterControllersEventArgs e)
        {
            this.invalidateThrottle.Post(e.ParameterControllers);
        }

        /// <summary>
        /// A title change from another window re-posts the provider's current selection, which
        /// refreshes this grid. Signals with this class's own identity are skipped so its own title
        /// updates don't loop back. That identity is the view type name, so signals from other
        /// instances of this class are skipped as well.
        /// </summary>
        private void HandleToolWindowTitleChanged(SetToolWindowTitle signal)
        {
            if (signal.Data.Identity == this.parameterPropertiesViewType)
                return;

            if (this.parameterSetProvider == null)
                return;

            IReadOnlyList<IParameterController> selected = this.parameterSetProvider.GetSelectedParameters();

            this.invalidateThrottle.Post(selected);
        }

        /// <summary>
        /// For a multi-selection this is true only if no target is Global. An empty array gives
        /// true, because All holds vacuously.
        /// </summary>
        private bool PropertyModelIsAssignableAndNotGlobal(IAtlasPropertyModel propertyModel)
        {
            if (propertyModel == null || propertyModel.IsValueReadOnly)
                return false;

            if (propertyModel.Target is IEnumerable)
            {
                return ((object[])propertyModel.Target).Cast<ISelectedParameterPropertiesViewModel>()
                    .All(s => s.GetPropertyLevel(propertyModel.Name) != PropertyLevel.Global);
            }

            return ((ISelectedParameterPropertiesViewModel)propertyModel.Target).GetPropertyLevel(propertyModel.Name) !=
                   PropertyLevel.Global;
        }

        private void SetParameterSetProvider()
        {
            IDisplayViewModel activeDisplay = this.activeDisplayManager.GetActiveDisplay();

            // The active display can be null when starting up or the last display has been closed
            if (activeDisplay == null)
                return;

            // if the associated parameter properties views does not match the cached associated parameter properties view name then we don't
            // want to bother going any further as we would just have to discard it anyway
            if (this.associatedParameterPropertiesViewName != activeDisplay.ParameterPropertiesViewName)
            {
                return;
            }

            // The provider is attached before its selection is read, so changes raised after this
            // point reach the handlers.
            this.parameterSetProvider = activeDisplay.ParameterSetProvider;

            this.SubscribeToParameterSetProviderEvents();

            IReadOnlyList<IParameterController> parameterControllers = this.parameterSetProvider.GetSelectedParameters();
            this.invalidateThrottle.Post(parameterControllers);
        }

        /// <summary>
        /// The order matters. Unsubscribe from the old list before replacing it, then send the
        /// title built from the new list, assign the list, choose the comparer and resubscribe. The
        /// change notification is raised last so the view sees the final list and comparer.
        /// </summary>
        private void SetSelectedParameterPropertiesViewModels(IReadOnlyCollection<IParameterController> parameterControllers)
        {
            this.UnsubscribeFromParameterPropertyEvents();

            var unreleasedParameterControllers = parameterControllers.Where(c => c.IsAvailable).ToList();
            List<T> parameterPropertiesViewModels = new List<T>(unreleasedParameterControllers.Count);
            foreach (IParameterController parameterController in unreleasedParameterControllers)
            {
                T parameterPropertiesViewModel = this.selectedParameterPropertyViewModelFactory.Create<T>(parameterController);
                parameterPropertiesViewModels.Add(parameterPropertiesViewModel);
            }

            this.SetToolWindowTitle(parameterPropertiesViewModels);
            this.SelectedParameterPropertiesViewModels = parameterPropertiesViewModels;
            this.SetSortComparer();

            this.SubscribeToParameterPropertyEvents();

            this.NotifyPropertyChanged(nameof(SelectedParameterPropertiesViewModels));
        }

        /// <summary>
        /// The first view model decides the comparer: its own if it implements
        /// IConfigurationSortComparer, otherwise alphabetical category sorting. With an empty list
        /// the previous comparer is kept and no change is raised.
        /// </summary>
        private void SetSortComparer()
        {
            if (this.SelectedParameterPropertiesViewModels.Count > 0)
            {
                var selectedParameterPropertiesViewModel = this.SelectedParameterPropertiesViewModels.First();
                if (selectedParameterPropertiesViewModel is IConfigurationSortComparer configurationSortComparer)
                {
                    this.SortComparer = configurationSortComparer.SortComparer;
                    this.NotifyPropertyChanged(nameof(this.SortComparer));
                }
                else
                {
                    this.SortComparer = new AlphabeticallySortCategoryComparer();
                    this.NotifyPropertyChanged(nameof(this.SortComparer));
                }
            }
        }
       
        /// <summary>
        /// Uses currentPropertyLevel as it stands when this runs, which is when the throttle fires
        /// or a name changes.
        /// </summary>
        private void SetToolWindowTitle(IList<T> parameterPropertiesViewModels)
        {
            var newTitle = this.GetToolWindowTitle(this.currentPropertyLevel, parameterPropertiesViewModels);
            var signalData = new SetToolWindowTitleDetails(this.parameterPropertiesViewType, newTitle);

            this.logger.Trace("Sending SetToolWindowTitle({0}) signal", newTitle);
            // This signal comes back to HandleToolWindowTitleChanged, which ignores it because of
            // its identity.
            this.SignalBus.Send(new SetToolWindowTitle(signalData));
        }

        #region Event subscriptions

        private void SubscribeToActiveDisplayManagerEvents()
        {
            // Both handlers are removed in UnsubscribeFromActiveDisplayManagerEvents, which is
            // called on dispose.
            this.activeDisplayManager.ActiveDisplayChanged += this.HandleActiveDisplayChanged;
            this.activeDisplayManager.ActiveDisplayRemoved += this.HandleActiveDisplayRemoved;
        }

        private void SubscribeToParameterPropertyEvents()
        {
            // NameChanged on each selected view model keeps the title current. The matching
            // unsubscribe must run on the same list before it is replaced.
            foreach (T viewModel in this.SelectedParameterPropertiesViewModels)
                viewModel.NameChanged += this.HandleParameterNameChanged;
        }

        /// <summary>
        /// Only called after parameterSetProvider has been assigned, because the field is
        /// dereferenced without a check.
        /// </summary>
        private void SubscribeToParameterSetProviderEvents()
        {
            this.logger.Trace("SelectedParameterPropertiesContainerViewModel subscribing to events (for parameter properties view type: {0})",
                this.associatedParameterPropertiesViewName);
            this.parameterSetProvider.ParameterSelectionChanged += this.HandleParameterSelectionChanged;
            this.parameterSetProvider.SessionParameterSelectionChanged += this.HandleSessionParameterSelectionChanged;
        }

        private void SubscribeToSignals()
        {
            // Adding the token to Disposables ties the subscription's lifetime to this object, not
            // to any provider or display.
            this.Disposables.Add(this.SignalBus.Subscribe<SetToolWindowTitle>(HandleToolWindowTitleChanged));
        }

        private void UnsubscribeFromActiveDisplayManagerEvents()
        {
            this.activeDisplayManager.ActiveDisplayChanged -= this.HandleActiveDisplayChanged;
            this.activeDisplayManager.ActiveDisplayRemoved -= this.HandleActiveDisplayRemoved;
        }

        private void UnsubscribeFromParameterPropertyEvents()
        {
            foreach (T viewModel in this.SelectedParameterPropertiesViewModels)
                viewModel.NameChanged -= this.HandleParameterNameChanged;
        }

        /// <summary>
        /// The null check lets this run before any provider was attached, for example on dispose
        /// after an Initialise that found no matching display.
        /// </summary>
        private void UnsubscribeFromParameterSetProviderEvents()
        {
            if (this.parameterSetProvider != null)
            {
                this.logger.Trace("SelectedParameterPropertiesContainerViewModel unsubscribing from events (for parameter properties view type: {0})",
                    this.associatedParameterPropertiesViewName);
                this.parameterSetProvider.ParameterSelectionChanged -= this.HandleParameterSelectionChanged;
                this.parameterSetProvider.SessionParameterSelectionChanged -= this.HandleSessionParameterSelectionChanged;
            }
        }
        #endregion

       
        #region ISelectedParameterPropertiesContainerViewModel Members

        /// <summary>
        /// The explicit implementations return this class's command properties; only the
        /// clear-global, force-global and make-global commands are exposed here.
        /// </summary>
        ICommand ISelectedParameterPropertiesContainerViewModel.ClearGlobalValueCommand
        {
            get { return this.ClearGlobalValueCommand; }
        }
        ICommand ISelectedParameterPropertiesContainerViewModel.ForceGlobalValueCommand
        {
            get { return this.ForceGlobalValueCommand; }
        }
        ICommand ISelectedParameterPropertiesContainerViewModel.MakeGlobalValueCommand
        {
            get { return this.MakeGlobalValueCommand; }
        }

        #endregion
    }
}
