using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Xml;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Configuration;
using RENVINIX.Atlas.Api.Core;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Core.System;
using RENVINIX.Atlas.Api.Data.Parameters;
using RENVINIX.Atlas.Api.Data.Serialization;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Diagnostics;
using RENVINIX.Atlas.Api.Exceptions;
using RENVINIX.Atlas.Api.Extensions;
using RENVINIX.Atlas.Api.Model;
using RENVINIX.Atlas.Api.Presentation;
using RENVINIX.Atlas.Api.Presentation.Dialogs;
using RENVINIX.Atlas.Api.Presentation.ViewModels;
using RENVINIX.Atlas.Api.Presentation.Signals;
using RENVINIX.Atlas.Api.Presentation.Windows;
using RENVINIX.Atlas.Api.Presentation.Workbooks;
using RENVINIX.Atlas.Api.Recorders;
using RENVINIX.Atlas.Api.Signals;
using RENVINIX.Atlas.Api.Status;
using RENVINIX.Atlas.Api.Timers;
using ITimer = RENVINIX.Atlas.Api.Timers.ITimer;
using RENVINIX.Atlas.Platform.Diagnostics;
using RENVINIX.Atlas.Platform.Interfaces;
using RENVINIX.Atlas.Platform.Interfaces.Import;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Configuration;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Workbooks;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Workbooks.Import;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Properties;
using RENVINIX.Atlas.Platform.Properties;
using static RENVINIX.Atlas.Platform.Properties.PlatformResources;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Workbooks
{
    internal sealed class WorkbookService : DisposableBase, IWorkbookService
    {
        private const int DefaultIntervalInMins = 5;

        // The latest supported serialized layout version. This should only need to be changed when we make changes to the
        // serialized layout that is not backwards compatible.
        private const int SupportedDockSiteLayoutFormatVersion = 2;

        private readonly List<IRecorder> recorders = [];
        private readonly IAtlasEnvironmentInfoProvider atlasEnvironmentInfoProvider;
        private readonly IClipboardService clipboardService;
        private readonly IConfigurationService configurationService;
        private readonly IDialogProvider dialogProvider;
        private readonly IFileSerializer fileSerializer;
        private readonly IFileSystemProvider fileSystemProvider;
        private readonly ILogger logger;
        private readonly IAtlasMetrics metrics;
        private readonly IModelController modelController;
        private readonly IDispatcherSchedulerProvider schedulerProvider;
        private readonly ISerialisedLayoutProvider serializedLayoutProvider;
        private readonly ISignalBus signalBus;
        private readonly CompositeDisposable signalSubscriptions;
        private readonly ISystemEnvironmentInfoProvider systemEnvironmentInfoProvider;
        private readonly ITimerFactory timerFactory;
        private readonly IWorkbookBackupService workbookBackupService;
        private readonly IWorkbookImportFactory workbookImportFactory;
        private readonly IFactory<ISerializer<Workbook>> workbookSerializerFactory;
        private readonly IXmlSerializerAdapter xmlSerializerAdapter;
        private static int workbookNameSuffix;

        private static string WorkbookFileDialogFilter => string.Format(PlatformResources.SaveFileDialogFilter, PlatformResources.WorkbookExtension.TrimStart('.'));

        private volatile bool isSaving;
        private ITimer timer;
        private WorkbookServiceState workbookServiceState;

        public WorkbookService(
            IFileSystemProvider fileSystemProvider,
            ISignalBus signalBus,
            ILogger logger,
            IAtlasMetrics metrics,
            ITimerFactory timerFactory,
            IConfigurationService configurationService,
            IAtlasEnvironmentInfoProvider atlasEnvironmentInfoProvider,
            IDialogProvider dialogProvider,
            IDispatcherSchedulerProvider schedulerProvider,
            IModelController modelController,
            IXmlSerializerAdapter xmlSerializerAdapter,
            IWorkbookImportFactory workbookImportFactory,
            ISystemEnvironmentInfoProvider systemEnvironmentInfoProvider,
            IClipboardService clipboardService,
            IFactory<ISerializer<Workbook>> workbookSerializerFactory,
            IFileSerializer fileSerializer,
            ISerialisedLayoutProvider serializedLayoutProvider,
            IWorkbookBackupService workbookBackupService)
        {
            this.fileSystemProvider = fileSystemProvider;
            this.signalBus = signalBus;
            this.logger = logger;
            this.metrics = metrics;
            this.timerFactory = timerFactory;
            this.configurationService = configurationService;
            this.atlasEnvironmentInfoProvider = atlasEnvironmentInfoProvider;
            this.dialogProvider = dialogProvider;
            this.schedulerProvider = schedulerProvider;
            this.modelController = modelController;
            this.xmlSerializerAdapter = xmlSerializerAdapter;
            this.workbookImportFactory = workbookImportFactory;
            this.systemEnvironmentInfoProvider = systemEnvironmentInfoProvider;
            this.clipboardService = clipboardService;

            this.signalSubscriptions = new CompositeDisposable();

            this.workbookSerializerFactory = workbookSerializerFactory;
            this.fileSerializer = fileSerializer;
            this.serializedLayoutProvider = serializedLayoutProvider;
            this.workbookBackupService = workbookBackupService;

            SubscribeToSignals();
            SetDefaultSettings();
            InitialiseTimers(InitializeSettings());
        }

        #region Public Properties

        public Workbook CurrentWorkbook { get; private set; }

        public bool IsCurrentWorkbookClosing { get; private set; }

        public bool IsCurrentWorkbookDirty => CurrentWorkbook.State.HasBitFlag(WorkbookState.Dirty);

        public IEnumerable<IRecorder> Recorders => this.recorders;

        #endregion

        #region Public Methods

        /// <summary>
        /// Associates this composite session container to this workbook.
        /// </summary>
        /// <param name="compositeSessionContainer"></param>
        public void AddCompositeSessionContainer(CompositeSessionContainerModel compositeSessionContainer)
        {
            this.AddCompositeSessionContainers([compositeSessionContainer]);
        }

        /// <summary>
        /// Add workbook level composite session containers
        /// </summary>
        /// <param name="compositeSessionContainers"></param>
        public void AddCompositeSessionContainers(IReadOnlyList<CompositeSessionContainerModel> compositeSessionContainers)
        {
            this.CurrentWorkbook.CompositeSessionContainerModels.AddRange(compositeSessionContainers);
        }

        public bool CanChangeWorkbook()
        {
            return
                this.CurrentWorkbook == null ||
                !this.CurrentWorkbook.State.HasBitFlag(WorkbookState.Busy);
        }

        public void ClearDisplayPropertyValue(string displayType, string propertyName)
        {
            var display = this.CurrentWorkbook.Displays.FirstOrDefault(x => x.DisplayType == displayType);
            
            display?.RemoveAllProperties(s => string.Equals(s.PropertyName, propertyName));
        }

        public void ClearParameterPropertyValue(string identifier, string propertyName)
        {
            var parameter = CurrentWorkbook.Parameters.FirstOrDefault(x => x.MappedIdentifier == identifier);
            
            parameter?.RemoveAllProperties(s => string.Equals(s.PropertyName, propertyName));
        }

        public void CopyParametersToClipboard(Guid displayGuid)
        {
            var display = this.CurrentWorkbook.Pages.SelectMany(a => a.Displays).FirstOrDefault(a => a.Guid.Equals(displayGuid));
            if (display != null)
                this.clipboardService.AddItems(display.ParameterSets.ToDictionary((a) => a.Guid.ToString(), (a) => a));
        }

        public Workbook CreateDefaultWorkbook()
        {
            var workbook = new Workbook
            {
                Identity = "Workbook",
                ParentIdentity = string.Empty,
                Filename = $"{PlatformResources.DefaultWorkbookName} {++workbookNameSuffix}",
                FilePath = string.Empty,
                State = WorkbookState.New
            };

            this.IsCurrentWorkbookClosing = false;

            return workbook;
        }

        public IList<string> GetAllParametersOnVisiblePages()
        {
            var parameterSets = this.CurrentWorkbook.Pages.Where(x => x.IsVisible).SelectMany(x => x.Displays).SelectMany(x => x.ParameterSets).ToList();
            var parameters = new List<string>();
            foreach (var paramSet in parameterSets)
            {
                foreach (var parameterModel in paramSet.Parameters)
                {
                    var identifier = parameterModel.MappedIdentifier;
                    if (string.IsNullOrEmpty(identifier))
                        identifier = parameterModel.Identifier;
                    if (!parameters.Contains(identifier))
                        parameters.Add(identifier);
                }
            }
            return parameters;
        }

        public AtlasColor GetSetColorByNumber(int setNumber)
        {
            if (this.CurrentWorkbook == null || !this.CurrentWorkbook.CompositeSessionContainerModels.Any())
                return ScopedActiveViewModelBase.DefaultIconImageColor;
            var compositeSessionContainer = this.CurrentWorkbook.CompositeSessionContainerModels.FirstOrDefault(a => a.SetNumber.Equals(setNumber));
            if (compositeSessionContainer == null)
                return ScopedActiveViewModelBase.DefaultIconImageColor;
            return new AtlasColor(compositeSessionContainer.SetColor);
        }

        public string GetWorkbookFolderPath()
        {
            configurationService.TryGetBooleanValue(ConfigurationGeneral, ConfigurationWorkbook, ConfigurationWorkbookFolderEnabled, out bool useWorkbookFolderLocation);

            if (!useWorkbookFolderLocation)
            {
                return null;
            }

            configurationService.TryGetStringValue(ConfigurationGeneral, ConfigurationWorkbook, ConfigurationWorkbookPath, out var path);
            
            return path;
        }

        public Display ImportA9Display(string a9DisplayFileName)
        {
            if (string.IsNullOrEmpty(a9DisplayFileName))
                return null;

            try
            {
                var display = this.DeserializeDisplay(a9DisplayFileName);

                return display; 
            }
            catch (Exception)
            {
                // Ignore invalid files
                this.logger.Trace("Display deserialization failed for file:{0}", a9DisplayFileName);
            }

            return null;
        }

        public Api.Model.Page ImportA9Page(string a9PageFileName)
        {
            try
            {
                var page = this.DeserializePage(a9PageFileName);

                // Initialize the page as when it is added to a workbook
                page.Initialize(page.ParentIdentity);

                return page;
            }
            catch (Exception)
            {
                // Ignore invalid files
                this.logger.Trace("Page deserialization failed for file:{0}", a9PageFileName);
            }

            return null;
        }

        public Display ImportDisplay(string displayFileName)
        {
            if (string.IsNullOrEmpty(displayFileName))
                return null;

            try
            {
                var display = this.fileSerializer.Deserialize<Display>(displayFileName);
                return display;
            }
            catch (AtlasWorkbookDeserialisationException)
            {
                // Ignore invalid files
                this.logger.Trace("Display deserialization failed for file:{0}", displayFileName);
            }

            return null;
        }

        public Api.Model.Page ImportPage(string pageFileName)
        {
            try
            {
                var page = this.fileSerializer.Deserialize<Api.Model.Page>(pageFileName);

                // Initialize the page as when it is added to a workbook
                page.Initialize(page.ParentIdentity);
                
                return page;
            }
            catch (AtlasWorkbookDeserialisationException)
            {
                // Ignore invalid files
                this.logger.Trace("Page deserialization failed for file:{0}", pageFileName);
            }

            return null;
        }

        public bool IsCompositeSessionContainerAssociated(int setNumber)
        {
            // Check pages   
            if (this.CurrentWorkbook.Pages.Any(p => p.CompositeSessionContainerSetNumber == setNumber && !p.IsLockedToCurrentAssociation && p.Displays.Any(d => !d.IsLockedToCurrentAssociation)))
            {
                return true;
            }

            // Check nested displays
            var nestedDisplayList = this.CurrentWorkbook.Pages.Where(page => page.CompositeSessionContainerSetNumber == -1).SelectMany(page => page.Displays);
            foreach (Display nestedDisplay in nestedDisplayList)
            {
                //If display is directly associated return
                if (nestedDisplay.CompositeSessionContainerSetNumber == setNumber)
                {
                    return true;
                }

                //If nested child display is associated return
                if (nestedDisplay.Displays.Any(nestedGrandchildDisplay => nestedGrandchildDisplay.CompositeSessionContainerSetNumber == setNumber))
                {
                    return true;
                }
            }

            // Check Pinned Pages
            if (this.CurrentWorkbook.Pages.Any(p => p.CompositeSessionContainerSetNumber == setNumber && p.IsLockedToCurrentAssociation && p.Displays.Any()))
            {
                return true;
            }

            // Check Pinned Displays
            var pinnedDisplayList = this.CurrentWorkbook.Pages.SelectMany(page => page.Displays);
            foreach (Display pinnedDisplay in pinnedDisplayList)
            {
                // If the Pinned Display is Associated return
                if (pinnedDisplay.CompositeSessionContainerSetNumber == setNumber && pinnedDisplay.IsLockedToCurrentAssociation)
                {
                    return true;
                }

                // If a Pinned Nested Child Display is Associated return
                if (pinnedDisplay.Displays.Any(pinnedNestedDisplays => pinnedNestedDisplays.CompositeSessionContainerSetNumber == setNumber && pinnedNestedDisplays.IsLockedToCurrentAssociation))
                {
                    return true;
                }
            }

            return false;
        }

        public bool IsWorkbookLoadLocationValid(string workbookFilePath)
        {
            if (workbookFilePath.Contains(this.atlasEnvironmentInfoProvider.WorkbooksBackupFolderPath, StringComparison.Ordinal))
            {
                this.dialogProvider.ShowErrorMessageBox(PresentationResources.AutomaticBackupLoadError);

                return false;
            }

            return true;
        }

        public void LoadAsync(string workbookFilePath, Action<Workbook> callback)
        {
            Scheduler.Schedule(this.schedulerProvider.NewThread, () =>
            {
                bool errorOccurred = false;

                try
                {
                    var workbook = this.DeserializeWorkbook(workbookFilePath);

                    var localCallback = callback;
                    Scheduler.Schedule(this.schedulerProvider.Dispatcher, () =>
                    {
                        this.LoadDeserializedWorkbook(workbook);

                        localCallback?.Invoke(workbook);
                    });
                }
                catch (FileNotFoundException ex)
                {
                    this.logger.Error($"File not found: {workbookFilePath}", ex);

                    callback += a =>
                    {
                        this.dialogProvider.ShowErrorMessageBox(string.Format(PlatformResources.WorkbookFileNotFoundMessage, workbookFilePath),
                            PlatformResources.WorkbookFileNotFoundTitle);
                    };

                    errorOccurred = true;
                }
                catch (AtlasWorkbookDeserialisationException ex)
                {
                    this.logger.Error(ex.Message);
                    this.signalBus.SendStatusMessage(ex.Message, StatusMessageState.Error);
                    this.IsCurrentWorkbookClosing = false;
                    
                    errorOccurred = true;
                }
                catch (NotSupportedException ex)
                {
                    this.logger.Error(ex.Message);
                    this.signalBus.SendStatusMessage(ex.Message, StatusMessageState.Error);
                    this.IsCurrentWorkbookClosing = false;
                    
                    errorOccurred = true;
                }
                catch (Exception ex)
                {
                    var message = string.Format(PlatformResources.StatusMessageErrorLoadingWorkbook, workbookFilePath);
                    this.logger.Error(message, ex);
                    this.signalBus.SendStatusMessage(message, StatusMessageState.Error);
                    this.IsCurrentWorkbookClosing = false;
                    
                    errorOccurred = true;
                }
                finally
                {
                    if (errorOccurred && callback != null)
                    {
                        Scheduler.Schedule(this.schedulerProvider.Dispatcher, () =>
                        {
                            callback.Invoke(null);
                        });
                    }
                }
            });
        }

        public bool LoadSynchronously(string workbookFilePath)
        {
            try
            {
                var workbook = this.DeserializeWorkbook(workbookFilePath);

                this.LoadDeserializedWorkbook(workbook);
                
                return true;
            }
            catch (FileNotFoundException ex)
            {
                this.logger.Error($"File not found: {workbookFilePath}", ex);
                this.IsCurrentWorkbookClosing = false;
            }
            catch (AtlasWorkbookDeserialisationException ex)
            {
                this.logger.Error(ex.Message);
                this.signalBus.SendStatusMessage(ex.Message, StatusMessageState.Error);
                this.IsCurrentWorkbookClosing = false;
            }
            catch (NotSupportedException ex)
            {
                this.logger.Error(ex.Message);
                this.signalBus.SendStatusMessage(ex.Message, StatusMessageState.Error);
                this.IsCurrentWorkbookClosing = false;
            }
            catch (Exception ex)
            {
                var message = string.Format(PlatformResources.StatusMessageErrorLoadingWorkbook, workbookFilePath);
                this.logger.Error(message, ex);
                this.signalBus.SendStatusMessage(message, StatusMessageState.Error);
                this.IsCurrentWorkbookClosing = false;
            }

            return false;
        }

        public bool PromptAndSaveCurrentWorkbook(out bool yesToSavePrompt, bool allowCancel = true, bool skipPromptToSave = false)
        {
            var workbook = CurrentWorkbook;
            yesToSavePrompt = false;

            // Check if it's necessary to save the workbook.
            if(workbook == null || workbook.State.HasFlag(WorkbookState.New))
            {
                return true;
            }

            this.IsCurrentWorkbookClosing = true;

            DialogResult dialogResult;
            if (!allowCancel)
            {
                if (this.workbookBackupService.BackupsEnabled)
                {
                    var workbookBackupPath = this.fileSystemProvider.CombinePaths(this.workbookBackupService.BackupsDirectory, CurrentWorkbook.Filename);
                    dialogResult = this.dialogProvider.ShowYesNoMessageBox(
                        $"{PlatformResources.SaveCurrentWorkbookAfterCrashInformation}\r\r{PlatformResources.SaveCurrentWorkbookAfterCrashBackupsMessage}\r\r{workbookBackupPath}\r\r{PlatformResources.SaveCurrentWorkbook}");
                }
                else
                {
                    dialogResult = this.dialogProvider.ShowYesNoMessageBox(PlatformResources.SaveCurrentWorkbookAfterCrashInformation + "\r\r"
                                                                           + PlatformResources.SaveCurrentWorkbook);
                }
            }
            else if (!skipPromptToSave)
            {
                dialogResult = this.dialogProvider.ShowYesNoCancelMessageBox(PlatformResources.SaveCurrentWorkbook);
            } else
            {
                dialogResult = DialogResult.No;
            }

            switch (dialogResult)
            {
                case DialogResult.None:
                case DialogResult.Cancel:
                    // Either cancel or the save dialog was cancelled
                    this.IsCurrentWorkbookClosing = false;
                    return false;
                case DialogResult.Yes:
                    // Save As dialog if an existing path doesn't exist (new or modified)
                    if (workbook.State.HasBitFlag(WorkbookState.New) || workbook.State.HasBitFlag(WorkbookState.Modified) ||
                        string.IsNullOrEmpty(workbook.FilePath))
                    {
                        if (!SaveWorkbookAs(workbook, workbook.FilePath))
                        {
                            this.IsCurrentWorkbookClosing = false;
                            return false;
                        }
                    }
                    else
                    {
                        yesToSavePrompt = true;
                        Save(workbook, false);
                        SetWorkbookSaved(workbook);
                    }
                    break;
                case DialogResult.No:
                    workbook.State &= ~WorkbookState.Dirty;
                    NotifyStateChanged(workbook.State);
                    break;
            }

            DeleteTempWorkbook();

            return true;
        }

        public void ReSaveWorkBook()
        {
            Save(this.CurrentWorkbook, false);
            SetWorkbookSaved(this.CurrentWorkbook);
        }

        public bool RefreshCompositeSessionContainerIsOnTimeline(ICompositeSessionContainerController compositeSessionContainerController, bool potentialNewValue)
        {
            // If composite session container isn't already on the timeline and that state doesn't equal the passed in potential value,
            // check the validity of it going on/off the timeline.
            if (compositeSessionContainerController != null && compositeSessionContainerController.IsOnTimeline != potentialNewValue)
            {
                // If the logic fails at any point, notify the calling method that a refresh was not necessary.
                if (!potentialNewValue)
                {
                    if (compositeSessionContainerController.IsPinnedOnTimeline) { return false; }
                    if (compositeSessionContainerController.IsAssociatedToDisplays) { return false; }
                }
                else
                {
                    if (!compositeSessionContainerController.IsAssociatedToDisplays) { return false; }
                }

                // If we made it this far, it's safe to say things are good and we can refresh.
                compositeSessionContainerController.IsOnTimeline = potentialNewValue;
                return true;
            }
            
            return false;
        }

        /// <summary>
        /// No longer associates this composite session container to this workbook.
        /// </summary>
        /// <param name="compositeSessionContainer"></param>
        public void RemoveCompositeContainer(CompositeSessionContainerModel compositeSessionContainer)
        {
            this.CurrentWorkbook.CompositeSessionContainerModels.Remove(compositeSessionContainer);
        }

        public bool SaveWorkbookAs(Workbook workbook, string filePath)
        {
            if (string.IsNullOrEmpty(workbook.Filename) && !string.IsNullOrEmpty(workbook.FilePath))
            {
                workbook.Filename = this.fileSystemProvider.GetFileName(workbook.FilePath);
            }

            workbook.FilePath = filePath;
            workbook.Filename = this.fileSystemProvider.GetFileName(workbook.FilePath);

            return Save(workbook, false);
        }

        public void SetCurrentWorkbook(Workbook workbook)
        {
            // The workbook replaced is closed: its sets go while it is still the current one.
            if (this.CurrentWorkbook != null && this.CurrentWorkbook != workbook)
            {
                this.signalBus.Send(new WorkbookClosed());
            }

            this.recorders.Clear();
            this.logger.Trace("WorkbookService.SetCurrentWorkbook = {0}", workbook);

            this.CurrentWorkbook = workbook;
        }

        public void SetDisplayPropertyValue(string displayIdentity, string displayType, string propertyName, object value)
        {
            var display = this.CurrentWorkbook.Displays.FirstOrDefault(x => x.DisplayType == displayType);

            if (display == null)
            {
                display = this.modelController.CreateDisplay(displayIdentity, displayType);
                this.CurrentWorkbook.Displays.Add(display);
            }

            display.SetValue(propertyName, value);
        }

        public void SetParameterPropertyValue(IParameter parameter, string propertyName, object value)
        {
            var parameterModel = CurrentWorkbook.Parameters.FirstOrDefault(x => x.MappedIdentifier == parameter.Identifier);

            if (parameterModel == null)
            {
                parameterModel = modelController.CreateParameterModel(parameter);
                CurrentWorkbook.Parameters.Add(parameterModel);
            }

            parameterModel.SetValue(propertyName, value);
        }

        public void SetWorkbookDirty()
        {
            if (this.CurrentWorkbook == null)
            {
                return;
            }

            if (CurrentWorkbook.State.HasBitFlag(WorkbookState.Loaded) || CurrentWorkbook.State.HasBitFlag(WorkbookState.New) || CurrentWorkbook.State.HasBitFlag(WorkbookState.Saved))
            {
                CurrentWorkbook.State &= ~WorkbookState.Saved;
                CurrentWorkbook.State &= ~WorkbookState.New;
                CurrentWorkbook.State |= WorkbookState.Dirty;
                NotifyStateChanged(CurrentWorkbook.State);
            }
        }

        public void SetWorkbookLoaded()
        {
            CurrentWorkbook.State &= ~WorkbookState.LoadInProgress;
            CurrentWorkbook.State |= WorkbookState.Loaded;
            this.IsCurrentWorkbookClosing = false;
            NotifyStateChanged(CurrentWorkbook.State);
        }

        public bool TryGetCurrentWorkbookBackupLocation(out string backupLocation)
        {
            var workbookHasBackup = workbookBackupService.HasBackupsForWorkbook(CurrentWorkbook.Filename);

            backupLocation = workbookHasBackup
                ? fileSystemProvider.CombinePaths(workbookBackupService.BackupsDirectory, CurrentWorkbook.Filename)
                : string.Empty;
            
            return workbookHasBackup;
        }

        #endregion

        #region DisposableBase

        protected override void OnDisposeManagedResources()
        {
            if (this.timer != null)
            {
                this.timer.Enabled = false;
                this.timer.Elapsed -= OnTimerElapsed;
                this.timer.Dispose();
            }

            this.signalSubscriptions.Dispose();
        }

        #endregion

        #region Internal Methods
        
        internal Workbook LoadTempWorkbook()
        {
            if(!fileSystemProvider.FolderExists(atlasEnvironmentInfoProvider.LocalAppDataTempPath))
            {
                fileSystemProvider.CreateFolder(atlasEnvironmentInfoProvider.LocalAppDataTempPath);
            }

            var filePath = this.fileSystemProvider.GetTempFile(this.atlasEnvironmentInfoProvider.LocalAppDataTempPath);
            if (!string.IsNullOrEmpty(filePath) && filePath.Contains(PlatformResources.WorkbookExtension))
            {
                try
                {
                    var workbook = this.DeserializeWorkbook(filePath);

                    if (workbook == null)
                    {
                        return null;
                    }

                    workbook.State |= WorkbookState.Modified;

                    return workbook;
                }
                catch (AtlasWorkbookDeserialisationException)
                {
                    this.logger.Trace("Temporary workbook deserialization failed. Deleting temporary file:{0}", filePath);
                    DeleteTempWorkbook(filePath);
                }
            }

            return null;
        }

        #endregion

        #region Private Methods

        private void AddRecorder(IRecorder recorder)
        {
            if(this.recorders.Any(r => r.InstanceIdentifier == recorder.InstanceIdentifier))
            {
                return;
            }

            recorder.AddPersistenceLevel(PersistenceLevel.Workbook);
            this.recorders.Add(recorder);
        }

        private void AutoSaveTempWorkbook()
        {
            if (this.CurrentWorkbook == null)
            {
                return;
            }

            var filename = string.IsNullOrEmpty(this.CurrentWorkbook.Filename)
                ? PlatformResources.TemporaryWorkbookName
                : this.CurrentWorkbook.Filename;
            var filePath = this.fileSystemProvider.CombinePaths(this.atlasEnvironmentInfoProvider.LocalAppDataTempPath, $"{filename}.{PlatformResources.WorkbookExtension}.{PlatformResources.WorkbookExtensionTemporary}");

            signalBus.Send(new SaveWorkbook(new SaveWorkbookPayload(CurrentWorkbook, true, filePath)));
        }

        private static bool CheckForSupportedSerializedLayoutFormat(Workbook workbook)
        {
            return TryGetDockSiteLayoutFormatVersion(workbook, out var detectedVersion) && detectedVersion == SupportedDockSiteLayoutFormatVersion;
        }

        private void CreateNewWorkbook(Workbook workbook = null)
        {
            if (this.CurrentWorkbook == null)
            {
                this.signalBus.Send(new CreateNewWorkbook(new CreateNewWorkbookDetails(workbook, false)));
                this.IsCurrentWorkbookClosing = false;
            }
        }

        private void DeleteTempWorkbook()
        {
            var filePath = this.GetTempWorkbookFileName();
            if(string.IsNullOrEmpty(filePath))
            {
                return;
            }

            DeleteTempWorkbook(filePath);
        }

        private void DeleteTempWorkbook(string filePath)
        {
            if (!this.fileSystemProvider.DeleteFile(filePath))
            {
                this.logger.Trace("Failed to delete workbook file {0}.", filePath);
            }
        }

        private Display DeserializeDisplay(string displayFilePath)
        {
            try
            {
                if (!this.fileSystemProvider.FileExists(displayFilePath))
                {
                    throw new FileNotFoundException($"File not found: {displayFilePath}");
                }

                using (metrics.GetMetricTimer(MetricDefinitions.ParseDisplay))
                {
                    this.logger.Trace("Deserializing display: {0}.", displayFilePath);

                    Display display = null;

                    using (TextReader reader = new StreamReader(displayFilePath, System.Text.Encoding.Default, true))
                    {
                        var unproccessedXmlText = reader.ReadToEnd();

                        var displayImporter = workbookImportFactory.Create();
                        var displayXmlText = unproccessedXmlText.Replace('\u001f', ' ');

                        var displayXml = displayImporter.ImportDisplayXml(displayXmlText);
                        if (!string.IsNullOrEmpty(displayXml))
                        {
                            display = xmlSerializerAdapter.DeserialiseDisplay(displayXml);
                        }
                    }

                    if (display == null)
                    {
                        throw new AtlasWorkbookDeserialisationException(PlatformResources.WorkbookSchemaValidationFailedText);
                    }

                    this.logger.Trace("{0} deserialized.", displayFilePath);

                    return display;
                }
            }
            catch (Exception ex)
            {
                this.logger.Trace("Error deserializing display:", ex);
                throw;
            }
        }

        private Api.Model.Page DeserializePage(string pageFilePath)
        {
            try
            {
                if (!this.fileSystemProvider.FileExists(pageFilePath))
                {
                    throw new FileNotFoundException($"File not found: {pageFilePath}");
                }

                using (metrics.GetMetricTimer(MetricDefinitions.ParsePage))
                {
                    this.logger.Trace("Deserializing page: {0}.", pageFilePath);

                    Api.Model.Page page = null;

                    using (TextReader reader = new StreamReader(pageFilePath, System.Text.Encoding.Default, true))
                    {
                        var unproccessedXmlText = reader.ReadToEnd();

                        var pageImporter = workbookImportFactory.Create();
                        var pageXmlText = unproccessedXmlText.Replace('\u001f', ' ');

                        var pageXml = pageImporter.ImportPageXml(pageXmlText);
                        if (!string.IsNullOrEmpty(pageXml))
                        {
                            page = xmlSerializerAdapter.DeserialisePage(pageXml);
                        }
                    }

                    if (page == null)
                    {
                        throw new AtlasWorkbookDeserialisationException(PlatformResources.WorkbookSchemaValidationFailedText);
                    }

                    this.logger.Trace("{0} deserialized.", pageFilePath);

                    return page;
                }
            }
            catch (Exception ex)
            {
                this.logger.Trace("Error deserializing page:", ex);
                throw;
            }
        }

        private Workbook DeserializeWorkbook(string workbookFilePath)
        {
            try
            {
                if (!this.fileSystemProvider.FileExists(workbookFilePath))
                {
                    throw new FileNotFoundException($"File not found: {workbookFilePath}");
                }

                using (metrics.GetMetricTimer(MetricDefinitions.ParseWorkbook))
                {
                    this.logger.Trace("Deserializing workbook: {0}.", workbookFilePath);

                    var extension = this.fileSystemProvider.GetExtension(workbookFilePath).Remove(0, 1);
                    if (extension == "tmp~")
                    {
                        extension = this.fileSystemProvider.GetExtension(workbookFilePath.Replace(".tmp~", "")).Remove(0, 1);
                    }
                    var isAtlas9 = extension.ToLower() == (PlatformResources.A9WorkbookXMLExtension ?? "");

                    Workbook workbook;

                    if (isAtlas9) // a9? then import process
                    {
                        workbookServiceState = WorkbookServiceState.Atlas9Import;
                        using (TextReader reader = new StreamReader(workbookFilePath, System.Text.Encoding.Default, true))
                        {
                            var unproccessedXmlText = reader.ReadToEnd();

                            var importer = workbookImportFactory.Create();
                            var xmlText = unproccessedXmlText.Replace('\u001f', ' ');

                            workbook = null;

                            if (importer.IsValidAtlas9Workbook(xmlText))
                            {
                                var processedXmlText = importer.ImportWorkbookXml(xmlText);

                                if (!string.IsNullOrEmpty(processedXmlText))
                                {
                                    workbook = xmlSerializerAdapter.DeserialiseWorkbook(processedXmlText);
                                    workbook.Filename = workbook.Filename.Replace("wbk.xml", "wbkx");
                                }
                            }
                        }
                    }
                    else
                    {
                        // normal atlas workbook process
                        workbook = this.workbookSerializerFactory.GetInstance("." + extension.ToLower()).Deserialize(workbookFilePath);
                    }

                    if (workbook == null)
                    {
                        throw new AtlasWorkbookDeserialisationException(PlatformResources.WorkbookLoadErrorText);
                    }

                    if (!CheckForSupportedSerializedLayoutFormat(workbook))
                    {
                        throw new AtlasWorkbookDeserialisationException(PlatformResources.WorkbookSerializationVersionFailedText);
                    }

                    if (isAtlas9 && workbookServiceState.Equals(WorkbookServiceState.Atlas9Import))
                    {
                        workbookServiceState = WorkbookServiceState.Atlas9PostProcessing;
                        workbook = WorkbookImportPostProcessing.Process(workbook);
                    }

                    this.logger.Trace("{0} deserialized.", workbookFilePath);

                    workbook.Guid = Guid.NewGuid();
                    workbook.FilePath = workbookFilePath.Replace(".xml", ".wbkx");
                    workbook.State |= WorkbookState.LoadInProgress;

                    if (IsTempFile(workbookFilePath))
                    {
                        workbook.Filename = string.IsNullOrEmpty(workbook.Filename) ? this.fileSystemProvider.GetFileName(workbookFilePath) : workbook.Filename;
                    }
                    else
                    {
                        workbook.Filename = this.fileSystemProvider.GetFileName(workbookFilePath);
                    }

                    return workbook;
                }
            }
            catch (Exception ex)
            {
                this.logger.Trace("Error deserializing workbook:", ex);
                throw;
            }
        }

        private string GetTempWorkbookFileName()
        {
            try
            {
                var filePath = fileSystemProvider.GetTempFile(atlasEnvironmentInfoProvider.LocalAppDataTempPath);
                if (string.IsNullOrEmpty(filePath) || !filePath.Contains(PlatformResources.WorkbookExtension))
                {
                    return null;
                }

                return filePath;
            }
            catch (DirectoryNotFoundException ex)
            {
                this.logger.Trace("Temporary workbook folder not found:", ex);
                return null;
            }
        }

        private void HandleAddRecorderToWorkbook(AddRecorderToWorkbook payload)
        {
            this.AddRecorder(payload.Data);
        }

        private void HandleCompositeSessionContainerAdded(CompositeSessionContainerAdded payload)
        {
            if (this.CurrentWorkbook.CompositeSessionContainerModels.All(a => a.SetNumber != payload.Data.CompositeSessionContainer.CompositeSessionContainerModel.SetNumber))
            {
                this.AddCompositeSessionContainer(payload.Data.CompositeSessionContainer.CompositeSessionContainerModel);
                signalBus.Send(new WorkbookDirty());
            }
        }

        private void HandleCompositeSessionContainerRemoved(CompositeSessionContainerRemoved payload)
        {
            var compositeSessionContainerModel = this.CurrentWorkbook.CompositeSessionContainerModels.FirstOrDefault(a => a.SetNumber == payload.Data.SetNumber);
            if (compositeSessionContainerModel != null)
            {
                RemoveCompositeContainer(compositeSessionContainerModel);
                signalBus.Send(new WorkbookDirty());
            }
        }

        private void HandleCreateNewWorkbook(CreateNewWorkbook createNewWorkbook)
        {
            if (this.CanChangeWorkbook() && this.PromptAndSaveCurrentWorkbook(out _, true, createNewWorkbook.Data.SkipPromptToSave))
            {
                this.SetCurrentWorkbook(createNewWorkbook.Data.Workbook ?? this.CreateDefaultWorkbook());
                this.signalBus.Send(new WorkbookCreated());
            }
        }

        private void HandleCopyDisplay(CopyDisplay copyDisplay)
        {
            var displayClone = copyDisplay.Data.Clone(copyDisplay.Data.ParentIdentity);
            displayClone.SerializedLayout = this.serializedLayoutProvider.DuplicateSerialisedLayout(copyDisplay.Data, displayClone);

            this.clipboardService.AddItem(displayClone.Guid.ToString(), displayClone);
        }

        private void HandleExportDisplay(ExportDisplay exportDisplay)
        {
            // NOTE: passing exportDisplay.Data.Title as the filename suggestion is hacky, but we need to pass something in 
            // in order to get the dialog to display the text in the box by default.  The "Title" property is used
            // because the Export Display view is bound to that property for entry.  
            var filePath = this.dialogProvider.ShowSaveFileDialog(
                PresentationResources.ExportDisplayDialogFilter,
                this.atlasEnvironmentInfoProvider.WorkbooksFolderPath,
                exportDisplay.Data.Title);

            if (string.IsNullOrWhiteSpace(filePath))
            {
                return;
            }

            var workbookDisplay = exportDisplay.Data;
            var displayClone = workbookDisplay.Clone(workbookDisplay.ParentIdentity); //do not edit the live display
            displayClone.SerializedLayout = serializedLayoutProvider.DuplicateSerialisedLayout(workbookDisplay, displayClone);

            try
            {
                this.logger.Information($"Serializing {filePath}.");
                this.fileSerializer.Serialize(filePath, displayClone, true);
                this.logger.Information($"{filePath} serialized.");
            }
            catch (UnauthorizedAccessException ex)
            {
                this.logger.Information($"Display not exported (access denied) {filePath}: {ex.Message}");
                signalBus.SendStatusMessage(string.Format(PlatformResources.StatusMessageNotSavedWorkbook, filePath, "Access denied."), StatusMessageState.Error);
            }
            catch (Exception ex)
            {
                this.logger.Information($"Display not exported general exception {filePath}: {ex.Message}");
                signalBus.SendStatusMessage(string.Format(PlatformResources.StatusMessageNotSavedWorkbook, filePath, $"Generic error: {ex.Message}"), StatusMessageState.Error);
            }
        }

        private void HandleExportPage(ExportPage exportPage)
        {
            var filePath = exportPage.Data.ExportFileName;
            var page = exportPage.Data.Page;

            try
            {
                this.logger.Information($"Serializing {filePath}.");
                this.fileSerializer.Serialize(filePath, page, true);
                this.logger.Information($"{filePath} serialized.");
            }
            catch (UnauthorizedAccessException ex)
            {
                this.logger.Information($"Page not exported (access denied) {filePath}: {ex.Message}");
                signalBus.SendStatusMessage(string.Format(PlatformResources.StatusMessageNotSavedWorkbook, filePath, "Access denied."), StatusMessageState.Error);
            }
            catch (Exception ex)
            {
                this.logger.Information($"Page not exported general exception {filePath}: {ex.Message}");
                signalBus.SendStatusMessage(string.Format(PlatformResources.StatusMessageNotSavedWorkbook, filePath, $"Generic error: {ex.Message}"), StatusMessageState.Error);
            }
        }

        private void HandleMainWindowVisibleSignal(MainWindowVisible mainWindowVisible)
        {
            // If we open Atlas with command line arguments, do not try to load an existing temporary workbook file.
            if (this.systemEnvironmentInfoProvider.CommandLineArgs.Any(x => x.Contains("-w:")))
            {
                return;
            }

            Workbook tempWorkbook = null;

            try
            {
                // We have to check for an unsaved (temp) workbook on application startup.
                tempWorkbook = this.LoadTempWorkbook();
            }
            catch (Exception ex)
            {
                this.dialogProvider.ShowExceptionDialog(ex);
            }

            Scheduler.Schedule(schedulerProvider.Dispatcher, () =>
            {
                this.ProcessTempWorkbook(tempWorkbook);
            });
        }

        /// <summary>
        /// A null file name asks the user for the workbook; the callback gets null when nothing is loaded.
        /// </summary>
        private void HandleOpenWorkbook(OpenWorkbook openWorkbook)
        {
            var details = openWorkbook.Data;
            var filePath = details.Filename ?? this.dialogProvider.ShowOpenFileDialog(WorkbookFileDialogFilter, this.GetWorkbookFolderPath() ?? this.atlasEnvironmentInfoProvider.WorkbooksFolderPath);

            if (string.IsNullOrEmpty(filePath) || !this.CanChangeWorkbook() || !this.IsWorkbookLoadLocationValid(filePath)
                || !this.PromptAndSaveCurrentWorkbook(out _, true, details.SkipPromptToSave))
            {
                details.Callback?.Invoke(null);
                return;
            }

            this.LoadAsync(filePath, details.Callback);
        }

        private void HandleRemoveRecorderFromWorkbook(RemoveRecorderFromWorkbook payload)
        {
            this.RemoveRecorder(payload.Data);
        }

        private void HandleSaveWorkbook(SaveWorkbook payload)
        {
            Save(payload.Data.Workbook ?? CurrentWorkbook, payload.Data.IsAutoSave, payload.Data.FilePath);
        }

        private void HandleSaveWorkbookAs(SaveWorkbookAs saveWorkbookAs)
        {
            var filePath = this.dialogProvider.ShowSaveFileDialog(WorkbookFileDialogFilter, this.GetWorkbookFolderPath() ?? this.atlasEnvironmentInfoProvider.WorkbooksFolderPath, this.CurrentWorkbook.Filename);
            if (!string.IsNullOrEmpty(filePath))
            {
                this.SaveWorkbookAs(this.CurrentWorkbook, filePath);
            }
        }

        private void HandleSystemInitialisedSignal(SystemInitialised obj)
        {
            // Enable the timer only after everything was loaded.
            if(this.timer != null &&  !this.timer.Enabled)
            {
                this.timer.Enabled = true;
            }
        }

        /// <summary>
        /// The program shuts down once the current workbook is saved or given up; a cancelled prompt keeps it running.
        /// </summary>
        private void HandleSystemShutdownRequested(SystemShutdownRequested systemShutdownRequested)
        {
            if (this.PromptAndSaveCurrentWorkbook(out _))
            {
                this.signalBus.Send(new SystemShutdown());
            }
        }

        private void HandleWorkbookDirty(WorkbookDirty workbookDirty)
        {
            SetWorkbookDirty();
        }

        private void InitialiseTimers(int intervalInMins)
        {
            var interval = TimeSpan.FromMinutes(intervalInMins).ToNanoseconds();
            this.timer = this.timerFactory.Create(interval, false);
            this.timer.Elapsed += OnTimerElapsed;
        }

        private int InitializeSettings()
        {
            // register default value
            this.configurationService.RegisterDefaultValue(PlatformResources.SettingsCategoryGeneral, PlatformResources.SettingsSubCategoryWorkbook, PlatformResources.ConfigurationAutosaveInterval, DefaultIntervalInMins, false);

            // Try to get the last value
            this.configurationService.TryGetInt32Value(PlatformResources.SettingsCategoryGeneral, PlatformResources.SettingsSubCategoryWorkbook, PlatformResources.ConfigurationAutosaveInterval, out var intervalInMins);

            return intervalInMins;
        }

        private static bool IsTempFile(string workbookFilePath)
        {
            return workbookFilePath.EndsWith(PlatformResources.WorkbookExtensionTemporary, StringComparison.Ordinal);
        }

        private void LoadDeserializedWorkbook(Workbook workbook)
        {
            this.logger.Information("Load deserialized workbook {0}.", workbook.FilePath);

            this.signalBus.SendStatusMessageReady();

            this.SetCurrentWorkbook(workbook);
            IsCurrentWorkbookClosing = false;
            if (!IsTempFile(workbook.FilePath))
            {
                // Opened again at start when the Options page says so.
                this.configurationService.WriteValue(ConfigurationGeneral, ConfigurationSubCategoryWorkbook, SettingLastOpenedWorkbook, workbook.FilePath, true);
            }

            this.signalBus.Send(new WorkbookLoaded(workbook));
        }

        private void NotifyStateChanged(WorkbookState state)
        {
            this.signalBus.Send(new WorkbookStateChanged(state));
        }

        private void OnTimerElapsed(object sender, TimerEventArgs e)
        {
            try
            {
                if(this.CurrentWorkbook != null && this.CurrentWorkbook.State.HasBitFlag(WorkbookState.Dirty) && this.CurrentWorkbook != null)
                {
                    AutoSaveTempWorkbook();
                }
            }
            catch (Exception ex)
            {
                this.logger.Warning("Couldn't save the current workbook", ex);
            }
        }

        private void ProcessTempWorkbook(Workbook tempWorkbook)
        {
            bool workbookLoadInProgress = false;
            bool workbookLoaded = false;

            if (tempWorkbook != null)
            {
                if (this.dialogProvider.ShowYesNoMessageBox(string.Format(PlatformResources.RecoverWorkbookMessage, tempWorkbook.Filename, Environment.NewLine))
                    == DialogResult.Yes)
                {
                    this.LoadDeserializedWorkbook(tempWorkbook);
                    workbookLoaded = true;
                    CurrentWorkbook.State |= WorkbookState.Dirty;
                    CurrentWorkbook.State |= WorkbookState.Modified;
                    NotifyStateChanged(CurrentWorkbook.State);
                }

                this.DeleteTempWorkbook(tempWorkbook.FilePath);
            }

            if (!workbookLoaded)
            {
                if (this.configurationService.TryGetBooleanValue(ConfigurationGeneral, ConfigurationSubCategoryWorkbook, ConfigurationOpenLastWorkbookWhenStartingAtlasEnabled, out bool openLastWorkbook) && openLastWorkbook
                    && this.configurationService.TryGetStringValue(ConfigurationGeneral, ConfigurationSubCategoryWorkbook, SettingLastOpenedWorkbook,
                        out var workbookFilePath))
                {
                    workbookLoadInProgress = true;

                    var openWorkbookDetails = new OpenWorkbookDetails(workbookFilePath, this.CreateNewWorkbook, false);
                    this.signalBus.Send(new OpenWorkbook(openWorkbookDetails));
                }

                if (!workbookLoadInProgress)
                {
                    this.CreateNewWorkbook();
                }
            }
        }

        private void RemoveRecorder(Guid recorderId)
        {
            var recorder = this.recorders.SingleOrDefault(r => r.InstanceIdentifier == recorderId);
            
            if(recorder != null)
            {
                this.recorders.Remove(recorder);
            }
        }

        private bool Save(Workbook workbook, bool isAutoSaved, string filePath = null)
        {
            if (this.isSaving)
            {
                return true;
            }

            this.isSaving = true;

            // Get the latest file path from the workbook if none is included as a method parameter.
            if (string.IsNullOrEmpty(filePath))
            {
                filePath = workbook.FilePath;
            }

            // If the tmp workbook is being saved, Check if the FilPath is available. If not, Show Save dialog Box for FilePath.
            // An autosave writes its temporary copy only: the workbook keeps its own path and name.
            if (!isAutoSaved && string.IsNullOrEmpty(workbook.FilePath))
            {
                if (string.IsNullOrEmpty(filePath))
                {
                    filePath = this.dialogProvider.ShowSaveFileDialog(WorkbookFileDialogFilter, this.atlasEnvironmentInfoProvider.WorkbooksFolderPath, workbook.Filename);
                    if (string.IsNullOrEmpty(filePath))
                    {
                        this.isSaving = false;
                        return false;
                    }
                }

                workbook.FilePath = filePath;
            }

            this.signalBus.SendStatusMessage(PlatformResources.StatusMessageSavingWorkbook, StatusMessageState.Busy);

            if (!string.IsNullOrEmpty(filePath))
            {
                if (!fileSystemProvider.FolderExists(fileSystemProvider.GetDirectoryName(filePath)))
                {
                    this.signalBus.SendStatusMessage(string.Format(PlatformResources.WorkbookSaveFailedCannotAccess, filePath) , StatusMessageState.Error);
                    this.isSaving = false;
                    return false;
                }
            }

            if (!isAutoSaved)
            {
                if (string.IsNullOrEmpty(workbook.FilePath) || workbook.State.HasBitFlag(WorkbookState.Modified))
                {
                    filePath = workbook.FilePath = this.dialogProvider.ShowSaveFileDialog(WorkbookFileDialogFilter, this.atlasEnvironmentInfoProvider.WorkbooksFolderPath, workbook.Filename);

                    if (string.IsNullOrEmpty(workbook.FilePath))
                    {
                        this.signalBus.SendStatusMessage(string.Empty, StatusMessageState.Ready);
                        this.isSaving = false;
                        return false;
                    }
                }
            }

            // Update Workbook State to Saving
            if(CurrentWorkbook != null)
            {
                CurrentWorkbook.State |= WorkbookState.Saving;
                NotifyStateChanged(CurrentWorkbook.State);
            }

            // DataSource serialization
            var recordersCollection = new WorkbookSection { Name = "Recorders" };

            if (workbook.Sections == null)
            {
                workbook.Sections = new SerializableDictionary<string, WorkbookSection>();
            }

            workbook.Sections["Recorders"] = recordersCollection;

            foreach (var recorder in this.recorders)
            {
                if(!recorder.PersistenceLevel.HasFlag(PersistenceLevel.Workbook))
                {
                    continue;
                }

                var recorderSettings = new WorkbookSettings { Id = recorder.InstanceIdentifier.ToString() };
                
                var someSettings = recorder.GetSettings();
                someSettings["Name"] = recorder.Name;
                someSettings["Type"] = recorder.RegistrationId;
                someSettings["SessionIdentifierText"] = recorder.SessionIdentifierText;
                someSettings["DataSource"] = recorder.DataSource;
                someSettings["DbEngine"] = recorder.DbEngine;
                someSettings["ExportFolder"] = recorder.ExportFolder;
                someSettings["Index"] = recorder.Index.ToString();
                someSettings["RecorderColor"] = recorder.RecorderColor.ToString();
                someSettings["PromoteToPrimary"] = recorder.PromoteToPrimary.ToString();

                foreach (var keyValuePair in someSettings)
                {
                    ((Dictionary<string, string>)recorderSettings.Values).Add(keyValuePair.Key, keyValuePair.Value);
                }

                recordersCollection.Settings.Add(recorderSettings);
            }

            bool workbookWasBackedUp;

            try
            {
                workbookWasBackedUp = this.workbookBackupService.Backup(workbook);

                // The file's own extension picks its format, as it does when the file is read back.
                this.workbookSerializerFactory.GetInstance(this.fileSystemProvider.GetExtension(filePath)).Serialize(filePath, workbook);

                this.logger.Information("{0} serialized.", filePath);
            }
            catch (UnauthorizedAccessException ex)
            {
                this.logger.Information("Workbook not saved (access denied) {0}: {1}", filePath, ex.Message);
                this.signalBus.SendStatusMessage(string.Format(PlatformResources.StatusMessageNotSavedWorkbook, filePath, "Access denied."), StatusMessageState.Error);
                this.isSaving = false;
                return false;
            }
            catch (Exception ex)
            {
                this.logger.Information("Workbook not saved general exception {0}: {1}", filePath, ex.Message);
                this.signalBus.SendStatusMessage(string.Format(PlatformResources.StatusMessageNotSavedWorkbook, filePath, $"Generic error: {ex.Message}"), StatusMessageState.Error);
                this.isSaving = false;
                return false;
            }

            if (!isAutoSaved && !workbook.State.HasBitFlag(WorkbookState.Modified) && workbook.FilePath != filePath)
            {
                workbook.FilePath = filePath;
            }
            if (!isAutoSaved)
            {
                workbook.Filename = this.fileSystemProvider.GetFileName(workbook.FilePath);
                workbook.State &= ~WorkbookState.Modified;
            }

            SetWorkbookSaved(workbook);
            CurrentWorkbook = workbook;

            this.logger.Information("Saved workbook {0}.", filePath);

            if (!isAutoSaved)
            {
                this.DeleteTempWorkbook();
            }

            this.signalBus.SendStatusMessage(string.Format(workbookWasBackedUp ? PlatformResources.StatusMessageSavedAndBackedUpWorkbook : PlatformResources.StatusMessageSavedWorkbook, filePath), StatusMessageState.Ready);

            if (!isAutoSaved)
            {
                this.signalBus.Send(new WorkbookSaved(workbook));
            }

            this.isSaving = false;
            return true;
        }

        private void SetDefaultSettings()
        {
            this.configurationService.RegisterDefaultValue(ConfigurationCategoryGeneral, ConfigurationSubCategoryWorkbook, ConfigurationOpenLastWorkbookWhenStartingAtlasEnabled, false, false);

            this.configurationService.RegisterDefaultValue(ConfigurationCategoryGeneral, ConfigurationSubCategoryWorkbook, ConfigurationWorkbookFolderEnabled, false, false);
            this.configurationService.RegisterDefaultValue(ConfigurationCategoryGeneral, ConfigurationSubCategoryWorkbook, ConfigurationWorkbookPath, string.Empty, false);

            this.configurationService.RegisterDefaultValue(ConfigurationGeneral, ConfigurationSubCategoryPerformance, ConfigurationWaveformDataRequestUpdateRateHz, 5d, false);
            this.configurationService.RegisterDefaultValue(ConfigurationGeneral, ConfigurationSubCategoryPerformance, ConfigurationScatterplotDataRequestUpdateRateHz, 2.5d, false);
            this.configurationService.RegisterDefaultValue(ConfigurationGeneral, ConfigurationSubCategoryPerformance, ConfigurationUpdateRateLevelStatisticsDataRequest, 1, false);
            this.configurationService.RegisterDefaultValue(ConfigurationGeneral, ConfigurationSubCategoryPerformance, ConfigurationWaveformRenderingUpdateRateHz, 15d, false);
            this.configurationService.RegisterDefaultValue(ConfigurationGeneral, ConfigurationSubCategoryPerformance, ConfigurationScatterplotRenderingUpdateRateHz, 10.0d, false);
            this.configurationService.RegisterDefaultValue(ConfigurationGeneral, ConfigurationSubCategoryPerformance, ConfigurationSessionQueryLimit, 1000, false);
            this.configurationService.RegisterDefaultValue(ConfigurationCategoryGeneral, ConfigurationSubCategoryWorkbook, ConfigurationRecorderLocation, RecorderLocation.Workbook.ToString(), false);
            this.configurationService.RegisterDefaultValue(ConfigurationGeneral, ConfigurationSubCategoryPerformance, ConfigurationRendererType, (int)RendererType.CPU, false);
            
            this.configurationService.RegisterDefaultValue(ConfigurationGeneral, ConfigurationSubCategoryAutomationService, ConfigurationHttpPortNumber, 9090, false);
            this.configurationService.RegisterDefaultValue(ConfigurationGeneral, ConfigurationSubCategoryAutomationService, ConfigurationTcpPortNumber, 9089, false);
        }

        private void SetWorkbookSaved(Workbook workbook)
        {
            workbook.State &= ~WorkbookState.Saving;
            workbook.State &= ~WorkbookState.Dirty;
            workbook.State |= WorkbookState.Saved;
            NotifyStateChanged(workbook.State);
        }

        private void SubscribeToSignals()
        {
            this.signalSubscriptions
                .AddSubscription<SystemInitialised>(this.signalBus, this.HandleSystemInitialisedSignal)
                .AddSubscription<MainWindowVisible>(this.signalBus, this.HandleMainWindowVisibleSignal)
                .AddSubscription<WorkbookDirty>(this.signalBus, this.HandleWorkbookDirty)
                .AddSubscription<ExportPage>(this.signalBus, this.HandleExportPage)
                .AddSubscription<ExportDisplay>(this.signalBus, this.HandleExportDisplay)
                .AddSubscription<CopyDisplay>(this.signalBus, this.HandleCopyDisplay)
                .AddSubscription<AddRecorderToWorkbook>(this.signalBus, this.HandleAddRecorderToWorkbook)
                .AddSubscription<RemoveRecorderFromWorkbook>(this.signalBus, this.HandleRemoveRecorderFromWorkbook)
                .AddSubscription<CompositeSessionContainerAdded>(this.signalBus, this.HandleCompositeSessionContainerAdded)
                .AddSubscription<CompositeSessionContainerRemoved>(this.signalBus, this.HandleCompositeSessionContainerRemoved)
                .AddSubscription<SaveWorkbook>(this.signalBus, this.HandleSaveWorkbook)
                .AddSubscription<WantToSaveWorkbook>(this.signalBus, _ => this.Save(this.CurrentWorkbook, false))
                .AddSubscription<SaveWorkbookAs>(this.signalBus, this.HandleSaveWorkbookAs)
                .AddSubscription<OpenWorkbook>(this.signalBus, this.HandleOpenWorkbook)
                .AddSubscription<CreateNewWorkbook>(this.signalBus, this.HandleCreateNewWorkbook)
                .AddSubscription<SystemShutdownRequested>(this.signalBus, this.HandleSystemShutdownRequested);
        }
        
        /// <summary>
        /// Checks whether the serialized layout has a parsable version attribute.
        /// </summary>
        private static bool TryGetDockSiteLayoutFormatVersion(Workbook workbook, out int version)
        {
            var serializedLayout = workbook.SerializedLayout;
            if (serializedLayout == null)
            {
                version = SupportedDockSiteLayoutFormatVersion;
                return true;
            }

            try
            {
                var doc = new XmlDocument();
                doc.LoadXml(serializedLayout);

                var rootNode = doc.DocumentElement;
                if (rootNode == null)
                {
                    version = 0;
                    return false;
                }

                int.TryParse(rootNode.Attributes["Version"].Value, out version);
                return true;
            }
            catch (Exception)
            {
                version = 0;
                return false;
            }
        }

        #endregion
    }
}
