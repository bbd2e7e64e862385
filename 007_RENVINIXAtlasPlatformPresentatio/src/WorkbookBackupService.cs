/*
 * Copies a workbook file into a new timestamped folder inside a per-workbook folder under the
 * configured backups directory, then removes older backups beyond the configured count. The
 * enabled flag, folder path and count are read from the configuration service on each use; the
 * constructor registers their defaults. Each folder it creates gets a readme file. A backup folder
 * is deleted only if it contains just the expected files and its name has the timestamp shape.
 * Errors raised anywhere in Backup, pruning included, are caught there, logged and reported as an
 * error message on the signal bus.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using JetBrains.Annotations;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Configuration;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Exceptions;
using RENVINIX.Atlas.Api.Extensions;
using RENVINIX.Atlas.Api.Model;
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Workbooks;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Properties;
using RENVINIX.Atlas.Platform.Properties;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf
{
	internal sealed class WorkbookBackupService : IWorkbookBackupService
	{
		/// <summary>
		/// A formatted name is always 17 characters long, which TryDeleteBackup checks before
		/// deleting.
		/// </summary>
		private const string BackupFolderNameFormat = "yyyy-MM-dd HHmmss";

		/// <summary>
		/// The pattern covers exactly 17 characters and has no anchors; with the length check in
		/// TryDeleteBackup, a match means the whole name fits it.
		/// </summary>
		private const string BackupFolderNameFormatRegex = @"20[0-9][0-9]\-[0-1][0-9]\-[0-3][0-9]\s[0-2][0-9][0-5][0-9][0-5][0-9]";

		private const bool BackupsEnabledDefault = true;

		private const int NumberOfBackupsPerWorkbookDefault = 5;

		private const string ReadmeFilename = "readme.txt";

		private readonly IAtlasEnvironmentInfoProvider atlasEnvironmentInfoProvider;

		private readonly IConfigurationService configurationService;

		private readonly IFileSystemProvider fileSystemProvider;

		private readonly ILogger logger;

		private readonly ISignalBus signalBus;

		public WorkbookBackupService(
			[NotNull] IAtlasEnvironmentInfoProvider atlasEnvironmentInfoProvider,
			[NotNull] IConfigurationService configurationService,
			[NotNull] IFileSystemProvider fileSystemProvider,
			[NotNull] ILogger logger,
			[NotNull] ISignalBus signalBus)
		{
			this.atlasEnvironmentInfoProvider = atlasEnvironmentInfoProvider;
			this.configurationService = configurationService;
			this.fileSystemProvider = fileSystemProvider;
			this.logger = logger;
			this.signalBus = signalBus;

			this.SetDefaultSettings();
		}

		public string BackupsDirectory
		{
			get
			{
				// Read on each access, so a change in configuration applies to the next backup;
				// the default comes from SetDefaultSettings.
				this.configurationService.TryGetStringValue(
					PlatformResources.ConfigurationCategoryGeneral,
					PlatformResources.ConfigurationSubCategoryWorkbook,
					PlatformResources.ConfigurationWorkbookBackupsFolderPath,
					out string backupsDirectory);
				return backupsDirectory;
			}
		}

		public bool BackupsEnabled
		{
			get
			{
				this.configurationService.TryGetBooleanValue(
					PlatformResources.ConfigurationCategoryGeneral,
					PlatformResources.ConfigurationSubCategoryWorkbook,
					PlatformResources.ConfigurationWorkbookBackupsEnabled,
					out bool backupsEnabled);
				return backupsEnabled;
			}
		}

		public bool Backup(IWorkbook workbook)
		{
			// With backups disabled, nothing on disk is touched and false is returned.
			if (!this.BackupsEnabled)
			{
				return false;
			}

			bool success = false;

			try
			{
				string workbookFilepath = workbook.FilePath;

				// A workbook whose file does not exist returns false without logging or an error
				// signal.
				if (!this.fileSystemProvider.FileExists(workbookFilepath))
				{
					return false;
				}

				string workbookName = workbook.Filename;

				string workbookBackupDirectoryLocation = this.fileSystemProvider.CombinePaths(
					this.BackupsDirectory,
					workbookName);

				// The per-workbook folder is made on the first backup of that workbook.
				if (!this.fileSystemProvider.FolderExists(workbookBackupDirectoryLocation))
				{
					this.CreateFolderWithWarningReadmeFile(workbookBackupDirectoryLocation);
				}

				// Local time with one-second resolution, so two backups of the same workbook in
				// one second give the same folder name, which the check below rejects.
				string currentTimestamp = DateTime.Now.ToString(BackupFolderNameFormat);

				string newBackupDirectoryPath = this.fileSystemProvider.CombinePaths(
					workbookBackupDirectoryLocation,
					currentTimestamp);

				// If this fails, the number of backups will exceed the allowed limit and we will run out of storage
				if (this.fileSystemProvider.FolderExists(newBackupDirectoryPath))
				{
					this.logger.Error(
						$"Attempt to create a backup of workbook ({workbookName}) to {newBackupDirectoryPath}, but the backup directory already exists");
					return false;
				}

				this.CreateFolderWithWarningReadmeFile(newBackupDirectoryPath);

				// The file name taken from the path is used both for the copy and for matching
				// files when pruning.
				string workspaceFilename = this.fileSystemProvider.GetFileNameWithExtension(workbookFilepath);

				string backupWorkspaceFilepath = this.fileSystemProvider.CombinePaths(
					newBackupDirectoryPath,
					workspaceFilename);

				this.fileSystemProvider.CopyFile(workbookFilepath, backupWorkspaceFilepath);
				// Success is set before pruning, so if pruning throws, the error signal is still
				// sent but Backup returns true.
				success = true;

				this.logger.Information("Backed up workbook " + workbookName + " to " + backupWorkspaceFilepath);

				// Pruning runs after the new folder exists, so the new backup is counted toward
				// the limit.
				this.DeleteOldestBackup(workbookBackupDirectoryLocation, workspaceFilename);
			}
			catch (Exception e)
			{
				this.signalBus.SendErrorMessage(PresentationResources.BackupGeneralError);
				this.logger.Error("Workbook backup failed", e);
			}

			return success;
		}

		public bool HasBackupsForWorkbook(string workbookName)
		{
			if (!this.BackupsEnabled)
			{
				return false;
			}

			string workbookBackupDirectoryLocation = this.fileSystemProvider.CombinePaths(
				this.BackupsDirectory,
				workbookName);

			// Any subfolder counts as a backup; its name is not checked against the timestamp
			// format here.
			return this.fileSystemProvider.FolderExists(workbookBackupDirectoryLocation)
			 && this.fileSystemProvider.GetDirectories(workbookBackupDirectoryLocation, false, false).Any();
		}

		/// <summary>
		/// Used for both the per-workbook folder and each timestamped folder, so every backup
		/// folder gets the readme that TryDeleteBackup expects to find.
		/// </summary>
		private void CreateFolderWithWarningReadmeFile(string directoryPath)
		{
			this.fileSystemProvider.CreateFolder(directoryPath);

			string readmeFilePath = this.fileSystemProvider.CombinePaths(directoryPath, ReadmeFilename);

			this.fileSystemProvider.CreateTextFileWithContent(
				readmeFilePath,
				PresentationResources.AutomaticBackupReadmeText);
		}

		private void DeleteOldestBackup(
			string workbookBackupDirectoryLocation,
			string workbookFilenameWithExtension)
		{
			int numberOfBackupsPerWorkbook = this.GetNumberOfBackupsPerWorkbook();

			var backupDirectories = this.fileSystemProvider.GetDirectories(workbookBackupDirectoryLocation, false, false)
									    .ToList();

			// For example, with a limit of 5 and 6 backup folders, one is deleted; with 5 or
			// fewer, nothing is.
			bool deletionRequired = backupDirectories.Count > numberOfBackupsPerWorkbook;

			if (!deletionRequired)
			{
				return;
			}

			// Folders are ranked by modification time, newest first, not by name; skipping the
			// limit leaves the newest ones in place.
			var backupsToDelete = backupDirectories.OrderByDescending(x => x.DateModified)
											       .Skip(numberOfBackupsPerWorkbook)
											       .ToList();

			foreach (var backup in backupsToDelete)
			{
				// A folder that fails the checks is reported and skipped, and the loop goes on; an
				// exception from a deletion propagates to the catch in Backup.
				this.TryDeleteBackup(backup, workbookFilenameWithExtension);
			}
		}

		private int GetNumberOfBackupsPerWorkbook()
		{
			// Read on each prune, so a lowered limit removes the excess on the next backup.
			this.configurationService.TryGetInt32Value(
				PlatformResources.ConfigurationCategoryGeneral,
				PlatformResources.ConfigurationSubCategoryWorkbook,
				PlatformResources.ConfigurationWorkbookBackupsNumber,
				out int numberOfBackups);

			return numberOfBackups;
		}

		private void ProcessBackupDeletionError(string path, string error)
		{
			this.signalBus.SendErrorMessage(PresentationResources.AutomaticBackupDeletionError);
			this.logger.Error(
				$"The automated workbook backup utility was unable to delete the following backup directory \r{path} due to {error}\r" +
				$"***IMPORTANT*** The content of {this.BackupsDirectory} should not be edited in any way for the back up utility to function correctly\r" +
				$"This folder will not be deleted by ATLAS and must be manually removed");
		}

		/// <summary>
		/// Registers the defaults that the property getters and GetNumberOfBackupsPerWorkbook read
		/// back: enabled, the environment's backup folder, and 5 backups.
		/// </summary>
		private void SetDefaultSettings()
		{
			this.configurationService.RegisterDefaultValue(
				PlatformResources.ConfigurationCategoryGeneral,
				PlatformResources.ConfigurationSubCategoryWorkbook,
				PlatformResources.ConfigurationWorkbookBackupsEnabled,
				BackupsEnabledDefault);
			this.configurationService.RegisterDefaultValue(
				PlatformResources.ConfigurationCategoryGeneral,
				PlatformResources.ConfigurationSubCategoryWorkbook,
				PlatformResources.ConfigurationWorkbookBackupsFolderPath,
				this.atlasEnvironmentInfoProvider.WorkbooksBackupFolderPath);
			this.configurationService.RegisterDefaultValue(
				PlatformResources.ConfigurationCategoryGeneral,
				PlatformResources.ConfigurationSubCategoryWorkbook,
				PlatformResources.ConfigurationWorkbookBackupsNumber,
				NumberOfBackupsPerWorkbookDefault);
		}

		/// <summary>
		/// Tries to delete a backup folder safely checking the following
		/// - There are only 2 files in the folder
		/// - One file has the same name as expected for the workbook backup
		/// - The other file is the expected readme.txt file
		/// - The the backup directory name is the same length as it would be generated in this tool and matches the required format
		/// </summary>
		private void TryDeleteBackup(
			IDirectoryInfoAdapter backup,
			string workbookFilenameWithExtension)
		{
			string backupLocation = backup.Path;

			var backupContent = this.fileSystemProvider.GetFiles(backupLocation, null, false, false, SearchOption.TopDirectoryOnly)
									 .ToList();

			// The name checks use ordinal, case-sensitive EndsWith; a folder holding only the
			// workbook copy and readme.txt passes, while a third file or any other name fails, and
			// an empty folder also passes.
			bool isUnexpectedFolderContent = backupContent.Count > 2
										  || backupContent.Any(x => !x.Path.EndsWith(workbookFilenameWithExtension, StringComparison.Ordinal) && !x.Path.EndsWith(ReadmeFilename, StringComparison.Ordinal));

			if (isUnexpectedFolderContent)
			{
				this.ProcessBackupDeletionError(backupLocation, "invalid folder content");
				return;
			}

			string backupFolderName = backup.Name;

			// Both must hold: exactly 17 characters and a match of the timestamp pattern.
			bool backupFolderNameIsInvalid = backupFolderName.Length != BackupFolderNameFormat.Length
										  || !Regex.IsMatch(backupFolderName, BackupFolderNameFormatRegex);

			if (backupFolderNameIsInvalid)
			{
				this.ProcessBackupDeletionError(backupLocation, "invalid backup directory name");
				return;
			}

			// Reached only after both checks pass.
			this.fileSystemProvider.DeleteFolder(backupLocation);
		}
	}
}
