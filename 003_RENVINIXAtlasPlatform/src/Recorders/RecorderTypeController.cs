/*
 * Manages the recorders of one registered recorder type: it creates them through the recorders
 * service, keeps them in a list and writes their settings into configuration. Loading takes two
 * steps. LoadRecorder builds a recorder from stored settings, parks those settings in a dictionary
 * keyed by the recorder, and calls Initialise. When the RecorderInitialised signal for that
 * recorder arrives, the parked settings are applied; a recorder with no parked settings has its
 * current settings saved instead. After that, each setting change saves on a thread pool task
 * under a lock, and removal (direct or by signal) unhooks, forgets, disposes and deletes the
 * recorder's configuration instance.
 */
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Configuration;
using RENVINIX.Atlas.Api.Core;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Extensions;
using RENVINIX.Atlas.Api.Recorders;
using RENVINIX.Atlas.Api.Signals;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace RENVINIX.Atlas.Platform.Recorders
{
  internal class RecorderTypeController : IRecorderTypeController
  {
    private readonly IConfigurationService configurationService;
    private readonly IRecordersService recordersService;
    private readonly ILogger logger;
    private readonly IDictionary<IRecorder, IDictionary<string, string>> recordersSettings; //these settings are used for out-of-order loading of recorders. They are set in LoadRecorder(...) and consumed in HandleRecorderInitialised(...).
    private readonly ISignalBus signalBus;
    /// <summary>
    /// Read once in the constructor; SaveSetting writes values only when this equals the local
    /// recorder location setting, so a later configuration change does not affect this instance.
    /// </summary>
    private readonly string recorderLocation;

    /// <summary>
    /// Serialises SaveRecorderSettings, which can run concurrently on thread pool tasks started by
    /// setting changes and by HandleRecorderInitialised.
    /// </summary>
    private readonly object saveLocker = new object();

    public RecorderTypeController(Type type, string name, Guid id, IRecordersService recordersService, ILogger logger, IConfigurationService configurationService, ISignalBus signalBus)
    {
      Name = name;
      Type = type;
      Id = id;
      this.recordersService = recordersService;
      this.logger = logger;
      this.configurationService = configurationService;
      this.signalBus = signalBus;
      this.Recorders = new List<IRecorder>();
      this.recordersSettings = new Dictionary<IRecorder, IDictionary<string, string>>();

      // subscribe to signal(s)
      this.signalBus.Subscribe<RemoveRecorder>(HandleRemoveRecorder);
      this.signalBus.Subscribe<RecorderInitialised>(HandleRecorderInitialised);
      // The out parameter fills the readonly field directly, which is allowed because this runs
      // inside the constructor.
      this.configurationService.TryGetStringValue(Properties.PlatformResources.ConfigurationGeneral, Properties.PlatformResources.ConfigurationWorkbook, Properties.PlatformResources.ConfigurationRecorderLocation, out this.recorderLocation);
    }

    public string Name { get; private set; }

    public Type Type { get; private set; }

    public Guid Id { get; private set; }

    public IList<IRecorder> Recorders { get; private set; }

    /// <summary>
    /// Incremented for every recorder added or loaded and not decremented on removal; it only seeds
    /// the numbering in GetUniqueRecorderName.
    /// </summary>
    private uint RecordersCreated { get; set; }

    /// <summary>
    /// Unlike LoadRecorder, this saves the recorder's settings straight away rather than waiting
    /// for the RecorderInitialised signal.
    /// </summary>
    public void AddRecorder(IRecorder recorder)
    {
      AddNewRecorder(recorder);

      SaveRecorderSettings(recorder);
    }

    public IRecorder LoadRecorder(IDictionary<string, string> recorderSettings)
    {
      // Returns null when the recorders service has no registration for this type's Id; nothing is
      // added in that case.
      var recorder = recordersService.CreateRecorder(Id);
      if (recorder != null)
      {
        // The "Id" value must parse as a GUID, otherwise the Guid constructor throws and the
        // exception reaches the caller.
        if (recorderSettings.TryGetValue("Id", out string aIdValue))
        {
          recorder.InstanceIdentifier = new Guid(aIdValue);
        }

        if (recorderSettings.TryGetValue("Name", out string aNameValue))
        {
          recorder.Name = aNameValue;
        }

        if (recorderSettings.TryGetValue("Index", out string aIndexValue))
        {
          // A non-numeric index such as "abc" becomes int.MaxValue; if the key is absent, Index
          // keeps whatever the recorder set itself.
          recorder.Index = int.TryParse(aIndexValue, out int index) ? index : int.MaxValue;
        }

        //recorders do not initialise themselves, but set up in LoadRecorder(...) and initialised in HandleRecorderInitialised(...)
        this.recordersSettings.Add(new KeyValuePair<IRecorder, IDictionary<string, string>>(recorder, recorderSettings));
        // The settings are stored before Initialise runs, because HandleRecorderInitialised looks
        // them up by recorder when the signal comes back.
        AddNewRecorder(recorder);
        recorder.Initialise();
      }

      return recorder;
    }

    public void RemoveAllRecorders()
    {
      // Iterates a snapshot because RemoveRecorder removes entries from Recorders during the loop.
      foreach (var recorder in Recorders.ToList())
      {
        RemoveRecorder(recorder);
      }
    }

    /// <summary>
    /// Counts up from RecordersCreated until no recorder has the name; e.g. Name "Log" with
    /// RecordersCreated 2 and an existing "Log 2" tries "Log 2", then returns "Log 3".
    /// RecordersCreated itself is not changed.
    /// </summary>
    public string GetUniqueRecorderName()
    {
      string uniqueName;
      uint recorderNumber = RecordersCreated;
      do
      {
        uniqueName = $"{Name} {recorderNumber++}";
      } while (Recorders.FirstOrDefault(x => x.Name == uniqueName) != null);

      return uniqueName;
    }

    private void RemoveRecorder(Guid instanceIdentifier)
    {
      // SingleOrDefault throws if two recorders share the instance identifier.
      var foundRecorder = this.Recorders.SingleOrDefault(x => x.InstanceIdentifier == instanceIdentifier);
      if (foundRecorder == null)
      {
        logger.Error("Unable to remove - could not find recorder with specified instance identifer " + instanceIdentifier);
      }
      else
      {
        RemoveRecorder(foundRecorder);
      }
    }

    private void SaveSetting(Guid recorderInstanceIdentifier, string key, string value)
    {
      // Outside the local recorder location nothing is written here, though callers still call
      // SaveChanges.
      if (this.recorderLocation == Properties.PlatformResources.RecorderLocalConfigurationSetting)
      {
        configurationService.WriteInstanceValue(Properties.PlatformResources.SettingsCategoryApplication, Api.Properties.Resources.SettingsSubCategoryRecorders, Id.ToString(), recorderInstanceIdentifier.ToString(), key, value, true);
      }
    }

    private void NotifyRecorderAdded(IRecorder recorder)
    {
      signalBus.Send(new RecorderAdded(this, recorder));
    }

    private void NotifyRecorderRemoved(IRecorder recorder)
    {
      signalBus.Send(new RecorderRemoved(recorder));
    }

    private void HandleRecorderInitialised(RecorderInitialised payload)
    {
      var recorder = payload.Recorder;

      //exit early if i dont know this recorder
      if (this.Id.ToString() != recorder.RegistrationId)
      {
        return;
      }

      //set and save settings
      if (this.recordersSettings.TryGetValue(recorder, out var settings))
      {
        recorder.SetSettings(settings);

        if (settings.TryGetValue("SessionIdentifierText", out var sessionIdentifierText))
        {
          recorder.SessionIdentifierText = sessionIdentifierText;
        }
      }
      else
      {
        // With no parked settings the current settings are saved on a thread pool task, and the
        // returned task is not awaited.
        this.SaveRecorderSettingsAsync(recorder);
      }

      // Removed again in RemoveRecorder, so a removed recorder no longer triggers saves.
      recorder.RecorderSettingChanged += OnRecorderSettingChanged;
    }

    private async void OnRecorderSettingChanged(object sender, ValueChangedEventArgs<string> stringValueChangedEventArgs)
    {
      // Senders that are not IRecorder are ignored.
      var recorder = sender as IRecorder;
      if (recorder != null)
      {
        await SaveRecorderSettingsAsync(recorder);
      }
    }

    private void AddNewRecorder(IRecorder recorder)
    {
      this.RecordersCreated++;
      this.Recorders.Add(recorder);
      // Sent after the list update, so RecorderAdded subscribers already find the recorder in
      // Recorders.
      NotifyRecorderAdded(recorder);
    }

    private void RemoveRecorder(IRecorder recorder)
    {
      recorder.RecorderSettingChanged -= OnRecorderSettingChanged;

      Recorders.Remove(recorder);
      this.recordersSettings.Remove(recorder);

      NotifyRecorderRemoved(recorder);

      // Disposal runs on a thread pool task so removal does not wait for it.
      Task.Run(() => (recorder as IDisposable).TryDispose());

      // Remove the recorder from config
      configurationService.RemoveInstance(Properties.PlatformResources.SettingsCategoryApplication, Api.Properties.Resources.SettingsSubCategoryRecorders, Id.ToString(), recorder.InstanceIdentifier.ToString());
      configurationService.SaveChanges();
    }

    private Task SaveRecorderSettingsAsync(IRecorder recorder)
    {
      return Task.Run(() => this.SaveRecorderSettings(recorder));
    }

    private void SaveRecorderSettings(IRecorder recorder)
    {
      lock (this.saveLocker)
      {
        // Recorders without the Installation persistence level are not saved, and the return also
        // skips the RecorderUpdated signal.
        if (!recorder.HasPersistenceLevel(PersistenceLevel.Installation))
        {
          return;
        }

        var settings = recorder.GetSettings();

        // Set some "standard" keys into the settings. Some might not be applicable for certain recorders, in which case they will be blank- which is fine
        settings["Id"] = recorder.InstanceIdentifier.ToString();
        settings["Name"] = recorder.Name;
        settings["DataSource"] = recorder.DataSource;
        settings["DbEngine"] = recorder.DbEngine;
        settings["ExportFolder"] = recorder.ExportFolder;
        settings["SessionIdentifierText"] = recorder.SessionIdentifierText;
        settings["Index"] = recorder.Index.ToString();
        // A default-valued colour is stored as AtlasColor.Default rather than as the default
        // struct value.
        settings["RecorderColor"] = recorder.RecorderColor == default(AtlasColor) ? AtlasColor.Default.ToString() : recorder.RecorderColor.ToString();
        settings["PromoteToPrimary"] = recorder.PromoteToPrimary.ToString();

        foreach (var setting in settings)
        {
          SaveSetting(recorder.InstanceIdentifier, setting.Key, setting.Value);
        }

        configurationService.SaveChanges();
      }

      // Sent after the lock is released, once per save that got past the persistence check.
      signalBus.Send(new RecorderUpdated(recorder));
    }

    private void HandleRemoveRecorder(RemoveRecorder payload)
    {
      var recorder = payload.Recorder;
      // The signal reaches every controller; recorders owned by another controller are left alone.
      if (!this.Recorders.Contains(recorder))
      {
        return;
      }

      RemoveRecorder(recorder);
    }
  }
}
