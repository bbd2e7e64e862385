/*
 * Contract for the set of watched session folders. Callers add, update or remove a folder; those
 * calls return a bool for success, and their overloads with an out parameter also pass back a
 * message. FolderAdded, FolderRemoved and FolderUpdated tell listeners that the set has changed.
 */
using System;
using System.Collections.Generic;
using RENVINIX.Atlas.Api.Data.DataSource;

namespace RENVINIX.Atlas.Api.Data.Sessions
{
	public interface IFileSessionWatcherService
	{
		event EventHandler FolderAdded;
		event EventHandler FolderRemoved;
		event EventHandler FolderUpdated;
		IReadOnlyCollection<IFolderDataSource> FolderConnections { get; }
		void Refresh();
		void StartWatchingAllConfiguredFolders();
		bool UnwatchFolder(IFolderDataSource folderToUnwatch);
		bool UnwatchFolder(IFolderDataSource folderToUnwatch, out string message);
		bool UpdateFolder(IFolderDataSource folderToUpdate, string friendlyName, string path, bool processAssociates, bool processSubFolders, out string message);
		bool Validate(string friendlyName, string path, bool processAssociates, bool processSubFolders, out string message);
		/// <summary>
		/// This variant also takes the folder's current state, matching UpdateFolder, so an edit to
		/// an existing folder can be checked rather than a new folder.
		/// </summary>
		bool Validate(IFolderDataSource currentState, string friendlyName, string path, bool processAssociates, bool processSubFolders, out string message);
		bool WatchFolder(string friendlyName, string path, bool processAssociates, bool processSubFolders);
		bool WatchFolder(string friendlyName, string path, bool processAssociates, bool processSubFolders, out string message);
	}
}
