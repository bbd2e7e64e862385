namespace RENVINIX.Atlas.Platform;

// This provides an abstraction for code that interacts with root path so that it can be mocked in unit tests.
internal interface IRootPathServiceAdapter
{
    // Add or update root path in an existing server settings record.
    bool AddUpdateRootPathSetting(string connectionString, string rootPath);

    // Get the root path stored in DB.
    string GetRootPathStoredInDb(string connectionString);
}
