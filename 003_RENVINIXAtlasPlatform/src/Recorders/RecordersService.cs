/*
 * Keeps the registry of recorder types, turns it lazily and once into a RecorderTypeController per
 * type, and loads recorder instances from one of two places. Whether recorders persist in local
 * configuration or in the workbook is read at construction and again after each configuration
 * save, and that choice also sets PersistenceLevel. When workbook sessions are loaded, locally
 * stored recorders are loaded (once per switch to local storage) and RecordersLoaded is sent. When
 * a workbook is loaded and storage is not local, its "Recorders" section is read, already-loaded
 * recorders are tagged, and the rest are created. Both paths rename legacy ".ssn2" data sources to
 * ".ssndb" before a recorder is built.
 */
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Configuration;
using RENVINIX.Atlas.Api.Core;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Extensions;
using RENVINIX.Atlas.Api.Model;
using RENVINIX.Atlas.Api.Recorders;
using RENVINIX.Atlas.Api.Signals;
using RENVINIX.Atlas.Platform.Extensions;
using RENVINIX.Atlas.Platform.Properties;
using RENVINIX.Atlas.Platform.Services;
using Autofac;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace RENVINIX.Atlas.Platform.Recorders
{
    internal sealed class RecordersService : LifetimeScopeServiceBase, IRecordersService
    {
        private readonly IConfigurationService configurationService;
        private readonly IAtlasEnvironmentInfoProvider atlasEnvironmentInfoProvider;
        private readonly Api.IFileSystemProvider fileSystemProvider;
        private readonly ILogger logger;
        private readonly ISignalBus signalBus;
        /// <summary>
        /// Guards recorderTypeControllersPrepared so that only one caller builds the controller
        /// list.
        /// </summary>
        private readonly object recordersLoadedFlagLock = new object();
        /// <summary>
        /// Set after local recorders are loaded and cleared when the storage location changes, so
        /// switching back to local loads them again.
        /// </summary>
        private bool localRecordersCreated;
        private bool persistRecordersLocally;
        private bool recorderTypeControllersPrepared;
        /// <summary>
        /// Keyed by registration GUID; Register rejects a second registration with the same key.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, RecorderRegistration> registeredRecorders = new ConcurrentDictionary<Guid, RecorderRegistration>();

        /// <summary>
        /// Replaced wholesale in PrepareRecorderTypes; until then it is an empty list.
        /// </summary>
        private IList<IRecorderTypeController> recorderTypeControllers = new List<IRecorderTypeController>();

        public RecordersService(ILifetimeScope lifetimeScope,
                                IConfigurationService configurationService,
                                ILogger logger,
                                ISignalBus signalBus,
                                IAtlasEnvironmentInfoProvider atlasEnvironmentInfoProvider,
                                Api.IFileSystemProvider fileSystemProvider) : base(lifetimeScope)
        {
            this.configurationService = configurationService;
            this.logger = logger;
            this.signalBus = signalBus;
            this.atlasEnvironmentInfoProvider = atlasEnvironmentInfoProvider;
            this.fileSystemProvider = fileSystemProvider;
            this.configurationService.ConfigurationSaved += HandleConfigurationSaved;
            this.signalBus.Subscribe<WorkbookSessionsLoaded>(HandleWorkbookSessionsLoadedSignal);
            this.signalBus.Subscribe<WorkbookLoaded>(HandleWorkbookLoaded);
            // Runs after the subscriptions, so persistRecordersLocally and PersistenceLevel are
            // set before any workbook signal is handled.
            UpdateRecorderLocationSetting();
        }

        public PersistenceLevel PersistenceLevel { get; private set; }

        public IReadOnlyList<IRecorderTypeController> RecorderTypeControllers
        {
            get
            {
                // Controllers are built on first access; registrations made after that are not
                // turned into controllers because the prepared flag stays set.
                PrepareRecorderTypes();
                return recorderTypeControllers as IReadOnlyList<IRecorderTypeController>;
            }
        }

        /// <summary>
        /// Unknown registration ids send an error signal, log, and return null rather than
        /// throwing; LoadRecorder relies on that null.
        /// </summary>
        public IRecorder CreateRecorder(Guid recorderRegistrationId)
        {
            if (registeredRecorders.TryGetValue(recorderRegistrationId, out RecorderRegistration recorderRegistration))
            {
                var recorder = Create<IRecorder>(recorderRegistration.RecorderType);
                // RegistrationId is set before extensions run, and RecorderTypeController later
                // matches on it to claim the recorder.
                recorder.RegistrationId = recorderRegistration.Id.ToString();
                ApplyExtensions(recorder);
                return recorder;
            }

            var errorMessage =
                $"Failed to create recorder with id: {recorderRegistrationId}. The recorder has not been registered.";
            signalBus.SendErrorMessage(errorMessage);
            logger.Error(errorMessage);

            return null;
        }

        public IList<int> GetContainersAssigned()
        {
            return new HashSet<int>().ToList();
        }

        public IEnumerable<IRecorderRegistration> GetRegistrations()
        {
            return registeredRecorders.Values.ToList();
        }

        /// <summary>
        /// A duplicate uniqueId throws InvalidOperationException and the first registration stays.
        /// </summary>
        public void Register<T>(Guid uniqueId, string recorderName) where T : IRecorder
        {
            var recorderRegistration = new RecorderRegistration(recorderName, typeof(T), uniqueId);

            var added = registeredRecorders.TryAdd(uniqueId, recorderRegistration);

            if (!added)
            {
                throw new InvalidOperationException(
                    $"Failed to add recorder registration with id: {uniqueId}. The recorder has been already registered.");
            }
        }

        protected override IEnumerable<Type> GetRegisteredTypes()
        {
            // Supplies the base class with the type of each registered recorder.
            return registeredRecorders.Select(kvp => kvp.Value.RecorderType);
        }

        private void ApplyExtensions(IRecorder recorder)
        {
            foreach (var extension in ResolveAll<IRecorderExtension>())
            {
                extension.ApplyTo(recorder);
            }
        }

        private void HandleConfigurationSaved(object sender, EventArgs e)
        {
            UpdateRecorderLocationSetting();
        }

        private void HandleWorkbookLoaded(WorkbookLoaded payload)
        {
            // Workbook recorders are loaded only when recorders are not stored locally.
            if (persistRecordersLocally)
            {
                return;
            }

            PrepareRecorderTypes();

            // A workbook with no sections or no "Recorders" section loads nothing and reports
            // nothing.
            if (payload.Data.Sections != null && payload.Data.Sections.TryGetValue("Recorders", out WorkbookSection recordersSection))
            {
                var failedRecorderLoad = new List<string>();
                foreach (var recorderSettings in recordersSection.Settings)
                {
                    try
                    {
                        // A missing "Type" key throws KeyNotFoundException, which the catch below
                        // turns into a named failure; an unknown type gives a null controller.
                        var recorderTypeController =
                            recorderTypeControllers.SingleOrDefault(
                                rt => rt.Id.ToString() == recorderSettings.Values["Type"]);

                        // A recorder already loaded with the same instance id gets the Workbook
                        // level added and is announced, rather than being loaded a second time.
                        var existingRecorder = recorderTypeController?.Recorders.FirstOrDefault(x => x.InstanceIdentifier.ToString() == recorderSettings.Id);
                        if (existingRecorder != null)
                        {
                            existingRecorder.AddPersistenceLevel(PersistenceLevel.Workbook);
                            signalBus.Send(new AddRecorderToWorkbook(existingRecorder));
                            continue;
                        }

                        // A DataSource inside a user path whose directory cannot be written is
                        // remapped and written back, so LoadRecorder sees the new path.
                        if (recorderSettings.Values.TryGetValue("DataSource", out string filePath) && filePath != null && atlasEnvironmentInfoProvider.IsWithinAnyUserPath(filePath) && !fileSystemProvider.CanWriteToFolder(fileSystemProvider.GetDirectoryName(filePath)))
                        {
                            filePath = atlasEnvironmentInfoProvider.RemapLocalUserPath(filePath);
                            recorderSettings.Values["DataSource"] = filePath;
                        }

                        // Unlike DataSource, the folder itself is tested for write access, not its
                        // parent directory.
                        if (recorderSettings.Values.TryGetValue("ExportFolder", out string folder) && folder != null && atlasEnvironmentInfoProvider.IsWithinAnyUserPath(folder) && !fileSystemProvider.CanWriteToFolder(folder))
                        {
                            folder = atlasEnvironmentInfoProvider.RemapLocalUserPath(folder);
                            recorderSettings.Values["ExportFolder"] = folder;
                        }

                        RenameLegacyRecorderDbExtension(recorderSettings.Values);

                        // An unknown type yields no recorder and no failure entry, so such a
                        // setting is skipped silently.
                        var recorder = recorderTypeController?.LoadRecorder(recorderSettings.Values);
                        if (recorder != null)
                        {
                            // The section's Id overrides any "Id" value already applied from the
                            // settings.
                            recorder.InstanceIdentifier = new Guid(recorderSettings.Id);
                            recorder.AddPersistenceLevel(PersistenceLevel.Workbook);
                            signalBus.Send(new AddRecorderToWorkbook(recorder));
                        }
                    }
                    catch (Exception e)
                    {
                        string value = recorderSettings.Values.TryGetValue("Name", out string name) ? name : PlatformResources.UnknownRecorderName;
                        failedRecorderLoad.Add(value);
                        logger.Error("Failed to load recorder: " + value, e);
                    }
                }

                // send out error messages about failed recorders loads
                if (failedRecorderLoad.Any())
                {
                    // One error message lists all failed names joined by ", ".
                    signalBus.SendErrorMessage(string.Format(PlatformResources.FailedRecordersMessage, string.Join(", ", failedRecorderLoad)));
                }
            }
        }

        private void HandleWorkbookSessionsLoadedSignal(WorkbookSessionsLoaded signal)
        {
            PrepareRecorderTypes();

            LoadRecordersFromLocalConfiguration();

            // Sent even when recorders are not stored locally and nothing was loaded here.
            signalBus.Send(new RecordersLoaded());
        }

        private void LoadRecordersFromLocalConfiguration()
        {
            if (!persistRecordersLocally)
            {
                return;
            }

            if (localRecordersCreated)
            {
                return;
            }

            // For each recorder type controller (which correlates to the recorder DLL), check all instance keys (one key per instance of a recorder)
            foreach (var recorderTypeController in recorderTypeControllers)
            {
                // Each instance key under a type's section identifies one stored recorder of that
                // type.
                if (configurationService.TryGetMultiInstanceSettings(PlatformResources.SettingsCategoryApplication, Api.Properties.Resources.SettingsSubCategoryRecorders, recorderTypeController.Id.ToString(), out IList<string> recorderInstanceKeys))
                {
                    foreach (var recorderInstanceKey in recorderInstanceKeys)
                    {
                        configurationService.TryGetInstanceSettings(PlatformResources.SettingsCategoryApplication, Api.Properties.Resources.SettingsSubCategoryRecorders, recorderTypeController.Id.ToString(), recorderInstanceKey, out IDictionary<string, string> recorderSettings);

                        RenameLegacyRecorderDbExtension(recorderSettings);

                        // Trigger the recorder type controller to load its recorders by passing in the recorder settings and instance identifier
                        var recorder = recorderTypeController.LoadRecorder(recorderSettings);
                        if (recorder != null)
                        {
                            // The instance key must be a GUID string; it replaces any Id from the
                            // settings, and RegistrationId is set again to the controller's Id.
                            recorder.InstanceIdentifier = new Guid(recorderInstanceKey);
                            recorder.RegistrationId = recorderTypeController.Id.ToString();
                            recorder.AddPersistenceLevel(PersistenceLevel.Installation);

                            if (recorder.InstanceIdentifier == Guid.Empty)
                            {
                                recorder.InstanceIdentifier = new Guid(recorderInstanceKey);
                            }
                        }
                    }
                }
            }

            localRecordersCreated = true;
        }

        private void PrepareRecorderTypes()
        {
            lock (recordersLoadedFlagLock)
            {
                // Only the first caller builds controllers; later calls return immediately.
                if (recorderTypeControllersPrepared)
                {
                    return;
                }

                recorderTypeControllersPrepared = true;

                logger.Trace("Loading registered recorders...");

                // Create recorder type controllers, which control the loading of recorder instances of specific type
                recorderTypeControllers = registeredRecorders.Select(x => x.Value).Select(x =>
                    (IRecorderTypeController)new RecorderTypeController(x.RecorderType, x.RecorderName, x.Id, this, logger,
                        configurationService, signalBus)).ToList();

                logger.Trace("Registered recorders loaded");
            }
        }

        private void RenameLegacyRecorderDbExtension(IDictionary<string, string> recorderSettings)
        {
            // Replace changes every ".ssn2" in the path, e.g. "C:\d\run.ssn2" becomes
            // "C:\d\run.ssndb".
            if (recorderSettings.TryGetValue("DataSource", out string value) && value != null && value.Contains(".ssn2"))
            {
                string oldDataSource = value;
                string newDataSource = oldDataSource.Replace(".ssn2", ".ssndb");

                // .ssn2 may have been rolled back, then renamed to .ssndb. In that case, exists will return false and we can just rename the RecorderTypeController to point to the new file location.
                // If it exists, we need to try and manually rename the file on disk
                if (fileSystemProvider.FileExists(oldDataSource))
                {
                    try
                    {
                        // A failed move is only logged as a warning, and the setting below still
                        // points to the new name.
                        fileSystemProvider.MoveFile(oldDataSource, newDataSource);
                        logger.Information($"Renamed Sqlite file from '{oldDataSource}' to '{newDataSource}'");
                    }
                    catch (Exception fileMoveException)
                    {
                        logger.Warning($"Error renaming Sqlite file from '{oldDataSource}' to '{newDataSource}'", fileMoveException);
                    }
                }

                // Applied whether or not a file was moved, so the recorder opens the ".ssndb"
                // path.
                recorderSettings["DataSource"] = newDataSource;
            }
        }
        private void UpdateRecorderLocationSetting()
        {
            var wasLocalRecorder = persistRecordersLocally;

            configurationService.TryGetStringValue(PlatformResources.ConfigurationGeneral, PlatformResources.ConfigurationWorkbook, PlatformResources.ConfigurationRecorderLocation, out string recorderLocation);

            persistRecordersLocally =
              !string.IsNullOrEmpty(recorderLocation) &&
              recorderLocation == PlatformResources.RecorderLocalConfigurationSetting;

            // A change of location in either direction clears localRecordersCreated, so a later
            // switch to local reloads recorders.
            if (wasLocalRecorder != persistRecordersLocally)
            {
                localRecordersCreated = false;
            }

            // A missing or different location setting selects Workbook; only the exact local
            // setting selects Installation.
            PersistenceLevel = recorderLocation == PlatformResources.RecorderLocalConfigurationSetting ? PersistenceLevel.Installation : PersistenceLevel.Workbook;
        }
    }
}
