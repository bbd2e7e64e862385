/*
 * Backs the x-axis mapping configuration view by mirroring the controller's adapters as view
 * models and tracking one selected mapping. Its commands add a mapping chosen in a plugin dialog,
 * or remove the selected or all removable mappings after a Yes/No confirmation. Changes are made
 * through the controller only; the resulting collection change flows back through the wrapped
 * collection. The handler then selects a newly added item and sends XAxisMappingsUpdated for every
 * kind of change.
 */
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.AxisMapping;
using RENVINIX.Atlas.Api.Presentation;
using RENVINIX.Atlas.Api.Presentation.AxisMapping;
using RENVINIX.Atlas.Api.Presentation.Commands;
using RENVINIX.Atlas.Api.Presentation.Dialogs;
using RENVINIX.Atlas.Api.Presentation.ViewModels;
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Configuration;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.AxisMapping;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Properties;
using System;
using System.Collections.Specialized;
using System.Windows.Input;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.AxisMapping
{
    internal class XAxisMappingsConfigurationViewModel : ViewModelBase, IXAxisMappingsConfigurationViewModel
    {
        #region Private Fields
        private readonly IDialogProvider dialogProvider;
        private readonly ISignalBus signalBus;
        /// <summary>
        /// Built from the controller's XAxisMappings with view models made by the factory; it is
        /// disposed with this view model.
        /// </summary>
        private readonly NotifyingViewModelsCollection<IXAxisMappingAdapter, IXAxisMappingAdapterViewModel> xAxisMappings;
        private readonly IXAxisMappingsController xAxisMappingsController;
        private IXAxisMappingAdapterViewModel selectedXAxisMapping;
        #endregion

        #region Constructors
        public XAxisMappingsConfigurationViewModel(ISignalBus signalBus,
            IDialogProvider dialogProvider,
            IDispatcherSchedulerProvider schedulerProvider,
            IXAxisMappingsController xAxisMappingsController,
            IXAxisMappingAdapterViewModelFactory xAxisMappingAdapterViewModelFactory
            )
        {
            this.signalBus = signalBus;
            this.dialogProvider = dialogProvider;
            this.xAxisMappingsController = xAxisMappingsController;
            this.xAxisMappings = new NotifyingViewModelsCollection<IXAxisMappingAdapter, IXAxisMappingAdapterViewModel>(
                this.xAxisMappingsController.XAxisMappings, schedulerProvider, xAxisMappingAdapterViewModelFactory.Create);
            // Subscribed in the constructor so that additions made later through the controller
            // are selected automatically.
            this.xAxisMappings.CollectionChanged += HandleXAxisMappingsCollectionChanged;
            CreateCommands();
        }
        #endregion

        #region Public Properties
        public ICommand AddXAxisMappingCommand
        {
            get; private set;
        }
        
        public ICommand MoveXAxisMappingDownCommand
        {
            get; private set;
        }

        public ICommand MoveXAxisMappingUpCommand
        {
            get; private set;
        }

        public ICommand RemoveAllXAxisMappingsCommand
        {
            get; private set;
        }

        public ICommand RemoveXAxisMappingCommand
        {
            get; private set;
        }
        
        public IXAxisMappingAdapterViewModel SelectedXAxisMapping
        {
            get
            {
                return this.selectedXAxisMapping;
            }

            set
            {
                // The old selection is cleared before the new one is marked, so through this
                // setter at most one view model carries the selected state; the helper tolerates
                // null on either side.
                SetXAxisMappingSelectionState(this.selectedXAxisMapping, false);
                this.selectedXAxisMapping = value;
                SetXAxisMappingSelectionState(this.selectedXAxisMapping, true);
                NotifyPropertyChanged(nameof(SelectedXAxisMapping));
            }
        }            

        public INotifyingCollection<IXAxisMappingAdapterViewModel> XAxisMappings
        {
            get { return this.xAxisMappings; }
        }
        #endregion

        #region Protected Methods
        /// <summary>
        /// Disposing the wrapped collection stops it following the controller's collection after
        /// this view model is gone.
        /// </summary>
        protected override void OnDisposeManagedResources()
        {
            this.xAxisMappings.Dispose();
            base.OnDisposeManagedResources();
        }
        #endregion

        #region Private Methods
        private void CreateCommands()
        {
            this.AddXAxisMappingCommand = new DelegateCommand(ExecuteAddXAxisMappingCommand);
            this.MoveXAxisMappingUpCommand = new DelegateCommand(ExecuteMoveXAxisMappingUpCommand);
            this.MoveXAxisMappingDownCommand = new DelegateCommand(ExecuteMoveXAxisMappingDownCommand);
            this.RemoveXAxisMappingCommand = new DelegateCommand(ExecuteRemoveXAxisMappingCommand);
            this.RemoveAllXAxisMappingsCommand = new DelegateCommand(ExecuteRemoveAllXAxisMappingsCommand);
        }

        private void ExecuteAddXAxisMappingCommand()
        {
            // The plugin picker is parented to the configuration window; a null result means the
            // user cancelled and nothing is added.
            var parentWindow = ConfigurationView.ConfigurationWindow;
            var chosenRegistration = this.dialogProvider.SelectXAxisMappingPlugin(parentWindow);
            if (chosenRegistration == null)
            {
                return;
            }
            // No selection is set here; the controller's add raises a collection change and
            // HandleXAxisMappingsCollectionChanged selects the new item.
            this.xAxisMappingsController.AddNewXAxisMappingFor(chosenRegistration);
        }

        private void ExecuteMoveXAxisMappingDownCommand()
        {
        }

        private void ExecuteMoveXAxisMappingUpCommand()
        {
        }

        private void ExecuteRemoveAllXAxisMappingsCommand()
        {
            // Only an explicit Yes removes anything, and the controller removes only mappings
            // marked removable, so the default mapping survives.
            var result = this.dialogProvider.ShowYesNoMessageBox(PresentationResources.RemoveAllXAxisMappingsConfirmation);
            if(result == DialogResult.Yes)
            {
                this.xAxisMappingsController.RemoveAllXAxisMappings();
            }
        }

        /// <summary>
        /// Does nothing when no mapping is selected.
        /// </summary>
        private void ExecuteRemoveXAxisMappingCommand()
        {
            if (this.SelectedXAxisMapping == null)
            {
                return;
            }
            // The selected mapping's name is formatted into the confirmation text so the user sees
            // which mapping will go.
            var message = string.Format(
                PresentationResources.RemoveXAxisMappingConfirmationFormat, this.SelectedXAxisMapping.Name);
            var result = this.dialogProvider.ShowYesNoMessageBox(message);
            if(result == DialogResult.Yes)
            {
                // Removal is by instance identifier; the controller throws if the mapping is not
                // removable and logs if the identifier is unknown.
                this.xAxisMappingsController.RemoveXAxisMapping(this.SelectedXAxisMapping.InstanceIdentifier);
            }
        }

        private void HandleXAxisMappingsCollectionChanged(object sender, NotifyCollectionChangedEventArgs eventArgs)
        {
            // Only Add actions change the selection, and only the first new item is selected when
            // several arrive at once; removals and resets leave the selection as it was.
            if(eventArgs.Action == NotifyCollectionChangedAction.Add && eventArgs.NewItems.Count >= 1)
            {
                this.SelectedXAxisMapping = (IXAxisMappingAdapterViewModel)eventArgs.NewItems[0];
            }
            // Sent on every collection change, including removals and resets, not just additions.
            this.signalBus.Send(new XAxisMappingsUpdated());
        }

        /// <summary>
        /// Null-safe so that selecting from nothing, or clearing the selection to null, works
        /// without checks at the call site.
        /// </summary>
        private static void SetXAxisMappingSelectionState(IXAxisMappingAdapterViewModel xAxisMappingAdapterViewModel, bool isSelected)
        {
            if(xAxisMappingAdapterViewModel != null)
            {
                xAxisMappingAdapterViewModel.UpdateConfigurationViewSelectionState(isSelected);
            }
        }
        #endregion
    }
}
