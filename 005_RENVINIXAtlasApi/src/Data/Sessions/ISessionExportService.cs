/*
 * Contract for exporting a session to a target directory, either from explicit arguments or from
 * an ExportSettings object, with progress reported through an int callback.
 */
using System;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Api.Data.Sessions
{
	public interface ISessionExportService
	{
		void Export(SessionKey sessionKey, string identifier, bool isSqlite, string connectionString, string targetDir, Action<int> progressCallback);
		void Export(ExportSettings exportSettings, Action<int> progressCallback);
		string GetDatabaseVersion(string connectionString);
	}
}
