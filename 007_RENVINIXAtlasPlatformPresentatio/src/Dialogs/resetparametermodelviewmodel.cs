/*
 * Drives a dialog that lets the user either sync all parameter properties to primary or reset them
 * to default, and keeps the dialog's window position, size and state. The constructor registers a
 * default height and width with the configuration service, then registers and loads the layout
 * through the layout serializer. ResetCommand runs the chosen batch operation on a new-thread
 * scheduler. It sends the operation over the signal bus with a cancellation token and then shows a
 * confirmation box on the dispatcher. OnClosing, which the window calls when it closes, cancels
 * the token of a reset still in flight so that no confirmation appears.
 */
using System;
using System.Windows;
using System.Reactive.Concurrency;
using System.Windows.Input;
using RENVINIX.Atlas.Api.Configuration;
using RENVINIX.Atlas.Api.Presentation;
using RENVINIX.Atlas.Api.Presentation.Dialogs;
using RENVINIX.Atlas.Api.Presentation.ViewModels;
using RENVINIX.Atlas.Api.Presentation.Windows;
using RENVINIX.Atlas.Api.Presentation.Commands;
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Signals;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Dialogs;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Properties;
using System.Threading;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Dialogs
{

    /// <summary>
    /// View Model for the Reset Parameter Models Dialog
    /// </summary>
    public class ResetParameterModelViewModel : ViewModelBase, IResetParameterModelViewModel, IWindowLayout
    {
        #region Fields

        // Injected Services
        private readonly IConfigurationService configurationService;
        private readonly IDialogProvider dialogProvider;
        private readonly IDispatcherSchedulerProvider dispatcherSchedulerProvider;
        private readonly ISignalBus signalBus;
        private readonly IWindowLayoutSerializer windowLayoutSerializer;

        /// <summary>
        /// Token source of the most recent reset run. OnClosing cancels it, and a finished run
        /// clears it only if the field still holds that run's own source.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource;
        /// <summary>
        /// Layout values behind the IWindowLayout properties; this object is passed to LoadLayout
        /// together with them.
        /// </summary>
        private double height;
        private double left;
        private bool resetToPrimaryChecked;
        private double top;
        private double width;
        private WindowState windowState;


        #endregion

        #region Constructor

        public ResetParameterModelViewModel(IWindowLayoutSerializer windowLayoutSerializer,
                                            IConfigurationService configurationService,
                                            ISignalBus signalBus,
                                            IDialogProvider dialogProvider,
                                            IDispatcherSchedulerProvider dispatcherSchedulerProvider)
        {
            this.windowLayoutSerializer = windowLayoutSerializer;
            this.configurationService = configurationService;
            this.signalBus = signalBus;
            this.dialogProvider = dialogProvider;
            this.dispatcherSchedulerProvider = dispatcherSchedulerProvider;

            // By default, ResetToPrimaryChecked will be true
            ResetToPrimaryChecked = true;

            ResetCommand = new DelegateCommand(ExecuteResetCommand);

            // Defaults are registered before InitialiseLayout, so they are already in the
            // configuration service when the layout is loaded.
            SetDefaultValues();
            InitialiseLayout();
        }

        #endregion

        #region Properties

        public double Height
        {
            get
            {
                return height;
            }
            set
            {
                // An equal value returns early, so no change notification is raised. double.Equals
                // also treats NaN as equal to NaN, unlike ==. Left, Top and Width follow the same
                // pattern.
                if (height.Equals(value))
                {
                    return;
                }
                height = value;
                NotifyPropertyChanged(nameof(Height));
            }
        }

        public double Left
        {
            get
            {
                return left;
            }
            set
            {
                if (left.Equals(value))
                {
                    return;
                }
                left = value;
                NotifyPropertyChanged(nameof(Left));
            }
        }

        public ICommand ResetCommand { get; set; }

        /// <summary>
        /// Flag to determine which option has been selected, if it is true, "SyncToPrimary" has been selected, if it's false, then "ResetToDefault" has been selected.
        /// </summary>
        public bool ResetToPrimaryChecked
        {
            get => resetToPrimaryChecked;
            set
            {
                // SelectedOptionText is derived from this flag, so it is re-announced only when
                // SetProperty reports that the value actually changed.
                if (SetProperty(ref resetToPrimaryChecked, value))
                {
                    NotifyPropertyChanged(nameof(SelectedOptionText));
                }
            }

        }
        /// <summary>
        /// Retrieves the text to display in the information message box based on the option selected. 
        /// </summary>
        public string SelectedOptionText
        {
            get
            {
                if (ResetToPrimaryChecked)
                {
                    return PresentationResources.ResetToPrimaryLabelText;
                }
                else
                {
                    return PresentationResources.ResetToDefaultLabelText;
                }
            }
        }

        /// <summary>
        /// Title of the window
        /// </summary>
        public string Title => PresentationResources.ResetParameterModelsWindowTitle;

        public double Top
        {
            get
            {
                return top;
            }
            set
            {
                if (top.Equals(value))
                {
                    return;
                }
                top = value;
                NotifyPropertyChanged(nameof(Top));
            }
        }

        public double Width
        {
            get
            {
                return width;
            }
            set
            {
                if (width.Equals(value))
                {
                    return;
                }
                width = value;
                NotifyPropertyChanged(nameof(Width));
            }
        }

        public WindowState WindowState
        {
            set
            {
                if (windowState == value)
                {
                    return;
                }
                windowState = value;
                NotifyPropertyChanged(nameof(WindowState));
            }
            get
            {
                return windowState;
            }
        }

        #endregion

        /// <summary>
        /// Called by the window's Closing handler. It cancels the running reset's token, if there
        /// is one, and returns false, so the close is never vetoed here.
        /// </summary>
        public bool OnClosing()
        {
            this.cancellationTokenSource?.Cancel();

            return false;
        }

        #region Private Methods

        private void ExecuteResetCommand()
        {
            // Each run gets a fresh source. The lambda captures this local rather than the field,
            // so a later run that replaces the field cannot change which token this run checks.
            var source = new CancellationTokenSource();
            this.cancellationTokenSource = source;
            this.IsBusy = true;

            // The batch operation is sent from a new-thread scheduler, which keeps the dispatcher
            // free while the operation runs.
            Scheduler.Schedule(
                dispatcherSchedulerProvider.NewThread,
                () =>
                {
                    string message;
                    // The selected option is read when the background work starts, not when the
                    // command was invoked.
                    if (this.ResetToPrimaryChecked)
                    {
                        signalBus.Send(new AllParametersBatchOperation(AllParametersBatchOperationType.SyncToPrimary, source.Token));
                        message = "Parameter properties have been synced to primary";
                    }
                    else
                    {
                        signalBus.Send(new AllParametersBatchOperation(AllParametersBatchOperationType.ResetToDefault, source.Token));
                        message = "Parameter properties have been reset to default";
                    }

                    this.IsBusy = false;
                    // A run cancelled by closing the window ends here without a message.
                    if (!source.IsCancellationRequested)
                    {
                        // Clears the shared field only if it still holds this run's source. If a
                        // newer run has replaced it, that newer source stays in place for
                        // OnClosing to cancel.
                        Interlocked.CompareExchange(ref this.cancellationTokenSource, null, source);
                        // The message box is scheduled back on the dispatcher scheduler because it
                        // is UI work.
                        Scheduler.Schedule(
                            dispatcherSchedulerProvider.Dispatcher,
                            () =>
                            {
                                dialogProvider.ShowOkMessageBox(message, null);
                            });
                    }
                });
        }


        /// <summary>
        /// Retrieves the last know window layout and sets the default
        /// window layout if there is no record.
        /// </summary>
        private void InitialiseLayout()
        {
            windowLayoutSerializer.RegisterWindow(this, PresentationResources.ResetParameterModelsWindowName);
            windowLayoutSerializer.LoadLayout(this);
        }

        /// <summary>
        /// Registers default layout setting.
        /// </summary>
        /// <param name="setting">Setting name.</param>
        /// <param name="value">Default value.</param>
        private void RegisterDefaultLayoutSetting(string setting, int value)
        {
            // Each default is stored under the window name and the layout setting group, keyed by
            // the setting name.
            configurationService.RegisterDefaultValue(PresentationResources.ResetParameterModelsWindowName,
                                                      PresentationResources.ResetParameterModelsLayoutSetting,
                                                      setting,
                                                      value,
                                                      false);
        }

        /// <summary>
        /// Sets up the final default values.
        /// </summary>
        private void SetDefaultValues()
        {
            // Default size: 250 high by 350 wide.
            RegisterDefaultLayoutSetting(PresentationResources.ResetParameterModelsHeightSetting, 250);
            RegisterDefaultLayoutSetting(PresentationResources.ResetParameterModelsWidthSetting, 350);
        }


        #endregion

    }
}
