/*
 * Backs the configuration window: it loads the category tree from the controller, tracks the
 * selected sub-category and shows whatever page view the controller reports through its
 * ViewChanged event. When a page's data context can raise IsValidChanged, IsOkButtonEnabled
 * follows that page's validity; a page without it enables the button outright. Save and Cancel
 * pass to the controller and then close ParentWindow, which ConfigurationView sets once its window
 * has loaded. A SelectConfigurationSignal on the bus can select a sub-category by its category and
 * sub-category names.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Configuration;
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Presentation;
using RENVINIX.Atlas.Api.Presentation.Commands;
using RENVINIX.Atlas.Api.Presentation.Configuration;
using RENVINIX.Atlas.Api.Presentation.ViewModels;
using RENVINIX.Atlas.Api.Presentation.Views;
using RENVINIX.Atlas.Api.Presentation.Windows;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Configuration;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Properties;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Configuration
{
    internal sealed class ConfigurationViewModel: ViewModelBase, IConfigurationViewModel
    {
        #region Fields

        private readonly IConfigurationWindowController configurationWindowController;
        private readonly ISignalBus signalBus;

        private ICommand cancelCommand;
        private IList<ICategory> categories;
        private object configurationView;
        private IRaisesIsValidChanged configurationViewModel;
        private bool hasKeyboardFocus;
        private bool isOkButtonEnabled;
        private ICommand saveCommand;
        private ICategoryElement selectedCategory;
        private ICommand selectedCategoryChangedCommand;

        #endregion

        #region Constructor

        public ConfigurationViewModel(ISignalBus signalBus,
                                      IConfigurationWindowController configurationWindowController)
        {
            this.signalBus = signalBus;
            this.configurationWindowController = configurationWindowController;
            IsBusy = true;

            // Hooks the controller's ViewChanged before any selection is made, so the first page
            // the controller loads already reaches ConfigurationView.
            RegisterEvents();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Both commands are created on first read and then reused.
        /// </summary>
        public ICommand CancelCommand => cancelCommand ??= new DelegateCommand(Cancel);

        public IList<ICategory> Categories
        {
            get => categories;
            private set
            {
                categories = value;
                NotifyPropertyChanged(nameof(Categories));
            }
        }

        public object ConfigurationView
        {
            get => configurationView;
            private set
            {
                configurationView = value;
                NotifyPropertyChanged(nameof(ConfigurationView));
                // Runs after the notification so the validity subscription moves to the newly
                // shown page.
                HandleConfigurationViewChanged();
            }
        }

        public bool HasKeyboardFocus
        {
            get => hasKeyboardFocus;
            set
            {
                if (hasKeyboardFocus == value) { return; }

                hasKeyboardFocus = value;
                NotifyPropertyChanged(nameof(HasKeyboardFocus));
            }
        }

        public bool IsOkButtonEnabled
        {
            get => isOkButtonEnabled;
            set
            {
                if (isOkButtonEnabled == value) { return; }

                isOkButtonEnabled = value;
                NotifyPropertyChanged(nameof(IsOkButtonEnabled));
            }
        }

        /// <summary>
        /// Only ConfigurationView's ParentWindow setter writes this; Save and Cancel read it to
        /// close the window.
        /// </summary>
        public IWindow ParentWindow { private get; set; }

        public ICommand SaveCommand => saveCommand ??= new DelegateCommand(Save);

        public ICategoryElement SelectedCategory
        {
            get => selectedCategory;
            set
            {
                // A new selection makes the controller look up the page, which comes back through
                // ViewChanged, then HandlerWindowControllerViewChanged, into ConfigurationView.
                if (SetProperty(ref selectedCategory, value)) { configurationWindowController.OnSelectedCategoryChanged(value); }
            }
        }

        /// <summary>
        /// This command calls the controller directly, so it loads a page without changing
        /// SelectedCategory.
        /// </summary>
        public ICommand SelectedCategoryChangedCommand =>
            selectedCategoryChangedCommand ??= new DelegateCommand<ICategoryElement>(configurationWindowController.OnSelectedCategoryChanged);

        public string Title => PresentationResources.ConfigurationTitle;

        /// <summary>
        ///     Initializes the <see cref="SelectedCategory" />
        /// </summary>
        public void Initialise()
        {
            // Categories must be assigned first, because SelectFirstCategory reads them.
            Categories = configurationWindowController.LoadCategories();
            SelectFirstCategory();
        }

        /// <summary>
        ///     Reload the configuration on open
        /// </summary>
        public void ReloadConfig()
        {
            configurationWindowController.TriggerReloadConfiguration();
        }

        /// <summary>
        ///     Reverts any changes if cancel pressed.
        /// </summary>
        public void UndoConfigChanges()
        {
            configurationWindowController.UndoPendingChanges();
        }

        #endregion

        #region Overrides

        protected override void OnDisposeManagedResources()
        {
            // Removing the handler drops the page view model's reference to this instance through
            // its event.
            if (configurationViewModel is not null) { configurationViewModel.IsValidChanged -= ConfigurationViewOnIsValidChanged; }

            base.OnDisposeManagedResources();
        }

        #endregion

        #region Private Methods

        private void Cancel()
        {
            // Pending edits are undone before the window is closed.
            UndoConfigChanges();
            ParentWindow.Close();
        }

        /// <summary>
        ///     Responds to property IsValid changed.
        /// </summary>
        /// <param name="sender">the sendor of the event.</param>
        /// <param name="valueChangedEventArgs">value changed event args.</param>
        private void ConfigurationViewOnIsValidChanged(object sender, ValueChangedEventArgs<bool> valueChangedEventArgs)
        {
            IsOkButtonEnabled = valueChangedEventArgs.NewValue;
        }

        private void HandleConfigurationViewChanged()
        {
            // Matches only when the view is an IView whose DataContext implements
            // IRaisesIsValidChanged.
            if (ConfigurationView is IView {DataContext: IRaisesIsValidChanged notifyIsValidChanged})
            {
                // Detaching from the previous page ensures only the page now on display drives the
                // OK button.
                if (configurationViewModel is not null) { configurationViewModel.IsValidChanged -= ConfigurationViewOnIsValidChanged; }

                configurationViewModel = notifyIsValidChanged;
                configurationViewModel.IsValidChanged += ConfigurationViewOnIsValidChanged;

                // Called after subscribing, so any IsValidChanged it raises reaches
                // ConfigurationViewOnIsValidChanged.
                configurationViewModel.ValidateProperties();
            }
            else if (ConfigurationView is IView)
            {
                if (configurationViewModel is not null) { configurationViewModel.IsValidChanged -= ConfigurationViewOnIsValidChanged; }

                // A page with no validity to report can always be confirmed. A value that is not
                // an IView, such as null, matches neither branch and leaves the button and the
                // subscription unchanged.
                IsOkButtonEnabled = true;
                configurationViewModel = null;
            }
        }

        private void HandlerWindowControllerViewChanged(object sender, ConfigurationViewEventArgs e)
        { ConfigurationView = e.View; }

        private void RegisterEvents()
        {
            configurationWindowController.ViewChanged += HandlerWindowControllerViewChanged;

            // Adding the subscription to Disposables ties its lifetime to this view model.
            Disposables.Add(signalBus.Subscribe<SelectConfigurationSignal>(SelectConfigurationNode));
        }

        private void Save()
        {
            configurationWindowController.SaveChanges();
            ParentWindow.Close();
        }

        private void SelectConfigurationNode(SelectConfigurationSignal signal)
        {
            // For a signal with Category "Plugins" and SubCategory "X", categories named "Plugins"
            // are kept, their sub-categories named "X" are flattened, and the first one is taken;
            // no match leaves the selection as it was.
            var selectedSubCategory = Categories.Where(c => c.Name == signal.Category)
                                                .SelectMany(c => c.SubCategories.Where(sc => sc.Name == signal.SubCategory))
                                                .FirstOrDefault();

            if (selectedSubCategory is not null) { SelectedCategory = selectedSubCategory; }
        }

        private void SelectFirstCategory()
        {
            // Categories without sub-categories are skipped: with A (none) and B (b1, b2), b1 is
            // selected.
            var firstSubCategory = Categories.SelectMany(c => c.SubCategories).FirstOrDefault();

            if (firstSubCategory is not null) { SelectedCategory = firstSubCategory; }
        }

        #endregion
    }
}
