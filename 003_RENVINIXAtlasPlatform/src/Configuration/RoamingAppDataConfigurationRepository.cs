/*
 * Creates, loads and saves the per-user roaming configuration file used with System.Configuration.
 * Initialize writes a blank file when none exists. Load opens that file mapped together with the
 * executable's configuration. A file that fails to load is moved to a backup and replaced with a
 * blank one before a second load. fileAccessLock keeps InternalLoad and Save from running at the
 * same time.
 */
using System;
using System.Configuration;
using System.Text;

using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Platform.Properties;

namespace RENVINIX.Atlas.Platform.Configuration
{
  internal class RoamingAppDataConfigurationRepository : IConfigurationRepository
  {
    private readonly IAtlasEnvironmentInfoProvider atlasEnvironmentInfoProvider;
    private readonly IFileSystemProvider fileSystemProvider;
    private readonly ILogger logger;
    private readonly object fileAccessLock = new object();

    public RoamingAppDataConfigurationRepository(ILogger logger, IAtlasEnvironmentInfoProvider atlasEnvironmentInfoProvider, IFileSystemProvider fileSystemProvider)
    {
      this.logger = logger;
      this.atlasEnvironmentInfoProvider = atlasEnvironmentInfoProvider;
      this.fileSystemProvider = fileSystemProvider;
    }

    public void Initialize()
    {
      try
      {
        var userConfigFile = atlasEnvironmentInfoProvider.UserConfigFilePath;
        if (fileSystemProvider.FileExists(userConfigFile))
        {
          // An existing file is left as it is for Load to handle.
          return;
        }
        var userConfigFolderPath = atlasEnvironmentInfoProvider.UserConfigFolderPath;
        if (!fileSystemProvider.FolderExists(userConfigFolderPath))
        {
          fileSystemProvider.CreateFolder(userConfigFolderPath);
        }
        CreateEmptyConfigurationfile(userConfigFile);
      }
      catch (Exception ex)
      {
        // Errors are logged and not rethrown.
        logger.Error("Failed to initialise the user configuration file.", ex);
      }
    }

    public System.Configuration.Configuration Load()
    {
      try
      {
        return InternalLoad();
      }
      catch (ConfigurationErrorsException ex)
      {
        logger.Warning("Roaming configuration corrupt. The current configuration will be saved as backup and a new empty configuration will be recreated", ex);
        var userConfigFile = atlasEnvironmentInfoProvider.UserConfigFilePath;
        var fileNameWithoutExtension = fileSystemProvider.GetFileNameWithoutExtension(userConfigFile);

        // The backup name adds "-backup" after the file name without its extension; for example,
        // user.config becomes user-backup.config. An older backup is deleted first, so the move
        // does not meet an existing target.
        var newFileName = userConfigFile.Replace(fileNameWithoutExtension, fileNameWithoutExtension + "-backup");
        if (fileSystemProvider.FileExists(newFileName))
        {
          fileSystemProvider.DeleteFile(newFileName);
        }
        fileSystemProvider.MoveFile(userConfigFile, newFileName);

        CreateEmptyConfigurationfile(userConfigFile);
        // A second failure here is not caught and reaches the caller.
        return InternalLoad();
      }
    }

    // Save the configuration
    public void Save(System.Configuration.Configuration userConfiguration)
    {
      lock (fileAccessLock)
      {
        logger.Trace("Saving userConfiguration");
        try
        {
          // Full mode with forceSaveAll set to true writes every property, not only the changed
          // ones. RefreshSection makes ConfigurationManager reread that section the next time it
          // is accessed.
          userConfiguration.Save(ConfigurationSaveMode.Full, true);
          ConfigurationManager.RefreshSection("applicationConfiguration");
        }
        catch (ConfigurationErrorsException ex)
        {
          // Save failures are only traced and then swallowed, so the caller is not told that
          // saving failed.
          logger.Trace("Failed to save user configuration - error:{0}", ex);
        }
      }
    }

    /// <summary>
    /// The file must not exist yet, because OpenOrCreate does not truncate. Initialize calls this
    /// after its existence check, and Load calls it after moving the old file away.
    /// </summary>
    private void CreateEmptyConfigurationfile(string userConfigPath)
    {
      using (var outputFile = fileSystemProvider.OpenFileOrCreate(userConfigPath, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.ReadWrite, System.IO.FileShare.None))
      {
        var bytesToWrite = new UTF8Encoding(true).GetBytes(PlatformResources.UserConfigurationBlankFileContents);
        outputFile.Write(bytesToWrite, 0, bytesToWrite.Length);
      }
    }

    // Helper to do the actual load
    private System.Configuration.Configuration InternalLoad()
    {
      lock (fileAccessLock)
      {
        // Maps both the executable's configuration and the roaming user file, so the Configuration
        // opened at PerUserRoaming level merges the two and saves to the user file.
        var fileMap = new ExeConfigurationFileMap
        {
          ExeConfigFilename = atlasEnvironmentInfoProvider.ExeConfigurationFilePath,
          RoamingUserConfigFilename = atlasEnvironmentInfoProvider.UserConfigFilePath
        };
        var newConfig = ConfigurationManager.OpenMappedExeConfiguration(fileMap, ConfigurationUserLevel.PerUserRoaming);

        return newConfig;
      }
    }
  }
}
