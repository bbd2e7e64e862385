/*
 * Keeps an in-memory list of SQL Race database connections and writes the non-SQLite ones to an
 * XML file in a "SQL Race" folder next to the Atlas root. Add, update and remove change only
 * memory. Each of them builds a fresh list and swaps the reference under databaseConnectionsLock,
 * so a list already handed out is never altered here. Save writes the XML under the file lock,
 * sets isDirty, then calls Load. Load asks the connection manager for the list, replaces the
 * in-memory copy, clears isDirty and raises ConnectionsRefreshed. Initialize creates a blank file
 * when none exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Xml;

using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Configuration;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Platform.Properties;

using MESL.SqlRace.Domain;

namespace RENVINIX.Atlas.Platform.Configuration
{
  internal sealed class DatabaseConnectionConfigurationService : IDatabaseConnectionConfigurationService
  {
    private const string SqlRaceConnectionsElement = "SqlRaceConnections";
    private const string SqlRaceConnectionElement = "SqlRaceConnection";
    private const string ServerNameElement = "ServerName";
    private const string DatabaseNameElement = "DatabaseName";
    private const string FriendlyNameElement = "FriendlyName";
    private const string RootPathElement = "RootPath";

    /// <summary>
    /// This path is relative to Atlas9RootPath, so it resolves to a "SQL Race" folder beside the
    /// root folder; for example, C:\Atlas\Root gives C:\Atlas\SQL Race.
    /// </summary>
    private const string SqlRaceFolder = @"..\SQL Race";
    private const string ConnectionsFilename = "ConnectionManagerV3.config";
    /// <summary>
    /// Milliseconds that Load and Save wait for the file lock. On timeout Load returns without
    /// refreshing the list or raising the event, and Save returns false.
    /// </summary>
    private const int AccessConnectionFileLockTimeout = 500; // [500ms]

    private readonly string configurationFile;
    private readonly string configurationFilePath;
    private readonly IFileSystemProvider fileSystemProvider;
    private readonly IConnectionManager connectionManager;
    private readonly ILogger logger;

    /// <summary>
    /// Set only after a successful write in Save and cleared by the next Load.
    /// </summary>
    private bool isDirty;

    /// <summary>
    /// Replaced, never mutated: every writer assigns a new list under databaseConnectionsLock, so
    /// callers can enumerate the list they received without holding a lock.
    /// </summary>
    IReadOnlyList<IDatabaseConnection> databaseConnections;
    /// <summary>
    /// Serialises Load and Save so that one write-and-reload cannot interleave with another;
    /// TryEnter bounds the wait.
    /// </summary>
    private readonly object accessingConnectionFileLock = new object();

    /// <summary>
    /// Guards reads and swaps of databaseConnections. Load and Save take it only while already
    /// holding accessingConnectionFileLock, and nothing takes the two locks in the opposite order.
    /// </summary>
    private readonly object databaseConnectionsLock = new object();

    public DatabaseConnectionConfigurationService(ILogger logger, IConnectionManager connectionManager, IFileSystemProvider fileSystemProvider, IAtlasEnvironmentInfoProvider atlasEnvironmentInfoProvider)
    {
      this.logger = logger;
      this.fileSystemProvider = fileSystemProvider;
      this.connectionManager = connectionManager;
      databaseConnections = new List<IDatabaseConnection>();
      // Both paths are fixed once here; configurationFile is ConnectionManagerV3.config inside
      // that folder.
      configurationFilePath = this.fileSystemProvider.CombinePaths(atlasEnvironmentInfoProvider.Atlas9RootPath, SqlRaceFolder);
      configurationFile = this.fileSystemProvider.CombinePaths(configurationFilePath, ConnectionsFilename);
    }

    public event EventHandler ConnectionsRefreshed;

    public IReadOnlyList<IDatabaseConnection> DatabaseConnections
    {
      get
      {
        lock (databaseConnectionsLock)
        {
          return databaseConnections;
        }
      }
    }

    public bool AddConnection(IDatabaseConnection connection)
    {
      lock (databaseConnectionsLock)
      {
        // There is no duplicate check, so adding an equal connection twice lists it twice; the
        // result is always true.
        databaseConnections = new List<IDatabaseConnection>(databaseConnections) { connection };
      }
      return true;
    }

    public void Initialize()
    {
      try
      {
        if (fileSystemProvider.FileExists(configurationFile))
        {
          // An existing file is left untouched, whatever its content.
          return;
        }
        if (!fileSystemProvider.FolderExists(configurationFilePath))
        {
          fileSystemProvider.CreateFolder(configurationFilePath);
        }
        // FileShare.None keeps other openers out until the blank content has been written in full.
        using (var outputFile = fileSystemProvider.OpenFileOrCreate(configurationFile, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.None))
        {
          byte[] bytesToWrite = new System.Text.UTF8Encoding(true).GetBytes(PlatformResources.DatabaseConnectionsBlankFileContents);
          outputFile.Write(bytesToWrite, 0, bytesToWrite.Length);
        }
      }
      catch (Exception ex)
      {
        // The exception is logged and does not propagate to the caller.
        logger.Error("Failed to initialise the data connection configuration file.", ex);
      }
    }

    public void Load()
    {
      if (!Monitor.TryEnter(accessingConnectionFileLock, AccessConnectionFileLockTimeout))
      {
        logger.Error("Error saving the SQLRace database connection configuration file. Timed out aquiring lock.");
        return;
      }
      try
      {
        logger.Trace("Loading SQLRace database connection configuration file.");
        // The flag is read here before it is cleared, so a save followed by two loads passes true
        // and then false.
        var newConnections = connectionManager.GetDatabaseConnections(isDirty);
        lock (databaseConnectionsLock)
        {
          // Copies the manager's result into a new list, so the published list belongs to this
          // class.
          databaseConnections = new List<IDatabaseConnection>(newConnections);
        }
        isDirty = false;
      }
      finally
      {
        Monitor.Exit(accessingConnectionFileLock);
      }
      // Raised after both locks are released, so handlers can read DatabaseConnections without
      // waiting on locks held by this call.
      ConnectionsRefreshed?.Invoke(this, EventArgs.Empty);
    }

    public bool RemoveConnection(IDatabaseConnection connection)
    {
      // Cannot remove the sqlite connection
      if (connection.IsSqlite)
      {
        return true;
      }

      bool result;
      lock (databaseConnectionsLock)
      {
        // Works on a copy. List.Remove drops only the first entry equal to the argument, and the
        // shared list is replaced only when something was removed.
        var newConnections = databaseConnections.ToList();
        result = newConnections.Remove(connection);

        if (result)
        {
          databaseConnections = new List<IDatabaseConnection>(newConnections);
        }
      }

      if (!result)
      {
        logger.Error("Unable to remove database connection: " + connection.FriendlyName);
      }

      return result;
    }

    public bool Save()
    {
      if (!Monitor.TryEnter(accessingConnectionFileLock, AccessConnectionFileLockTimeout))
      {
        logger.Error("Error saving the SQLRace database connections file. Timed out aquiring lock.");
        return false;
      }

      try
      {
        // Build the XML
        var xmlDocument = new XmlDocument();
        xmlDocument.AppendChild(xmlDocument.CreateXmlDeclaration("1.0", "UTF-8", null));
        var existingConnectionsNode = xmlDocument.CreateElement(SqlRaceConnectionsElement);

        // The list lock is held while the elements are built, so the file reflects a single
        // version of the list even if another thread adds or removes connections meanwhile.
        lock (databaseConnectionsLock)
        {
          // Only save non-sqlite connections.
          foreach (var element in databaseConnections.Where(x => !x.IsSqlite).Select(connection => CreateElement(xmlDocument, connection)))
          {
            existingConnectionsNode.AppendChild(element);
          }
        }

        try
        {
          // The root is attached only after it is filled. With no non-SQLite connections, the file
          // holds an empty SqlRaceConnections element.
          xmlDocument.AppendChild(existingConnectionsNode);
          xmlDocument.Save(configurationFile);
          // Makes the next Load pass true to the connection manager, marking that the file was
          // just rewritten.
          isDirty = true;
        }
        catch (Exception exception)
        {
          logger.Error("Error saving the SQLRace database connection configuration file", exception);
          // After a failed write the finally block still releases the lock, isDirty keeps its
          // earlier value, and no reload or refresh event follows.
          return false;
        }
      }
      finally
      {
        Monitor.Exit(accessingConnectionFileLock);
      }

      // Runs after the file lock is released, and Load takes that lock again with its own timeout.
      // If that wait times out, Save still returns true while the in-memory list stays as it was.
      Load();
      return true;
    }

    public bool UpdateConnection(IDatabaseConnection newConnection, IDatabaseConnection oldConnection)
    {
      lock (databaseConnectionsLock)
      {
        var newConnections = databaseConnections.ToList();
        // IndexOf uses equality, so the first entry equal to oldConnection is replaced and keeps
        // its position in the list.
        var index = newConnections.IndexOf(oldConnection);
        if (index < 0)
        {
          logger.Error("Unable to update database connection: " + oldConnection.FriendlyName);
          // Returns from inside the lock and leaves the shared list untouched when oldConnection
          // is not found.
          return false;
        }
        newConnections[index] = newConnection;
        databaseConnections = new List<IDatabaseConnection>(newConnections);
        return true;
      }
    }

    /// <summary>
    /// Maps one connection to a SqlRaceConnection element. For example, ServerName "srv",
    /// DatabaseName "db" and FriendlyName "Main" give &lt;SqlRaceConnection ServerName="srv"
    /// DatabaseName="db" FriendlyName="Main" /&gt;.
    /// </summary>
    private static XmlElement CreateElement(XmlDocument xmlDocument, IDatabaseConnection connection)
    {
      // Create the SqlRaceConnection element
      var connectionElement = xmlDocument.CreateElement(SqlRaceConnectionElement);

      // Create the ServerName attribute
      var serverNameAttribute = xmlDocument.CreateAttribute(ServerNameElement);
      serverNameAttribute.Value = connection.ServerName;
      connectionElement.SetAttributeNode(serverNameAttribute);

      // Create the DatabaseName attribute
      var databaseNameAttribute = xmlDocument.CreateAttribute(DatabaseNameElement);
      databaseNameAttribute.Value = connection.DatabaseName;
      connectionElement.SetAttributeNode(databaseNameAttribute);

      // Create the FriendlyName attribute
      var friendlyNameAttribute = xmlDocument.CreateAttribute(FriendlyNameElement);
      friendlyNameAttribute.Value = connection.FriendlyName;
      connectionElement.SetAttributeNode(friendlyNameAttribute);

      // A RootPath attribute is added only when the root path is not stored in the database;
      // connections flagged IsDatabaseStoredRootPath save three attributes.
      if (!connection.IsDatabaseStoredRootPath)
      {
        // Create the RootPath attribute
        var rootPathAttribute = xmlDocument.CreateAttribute(RootPathElement);
        rootPathAttribute.Value = connection.RootPath;
        connectionElement.SetAttributeNode(rootPathAttribute);
      }

      // Return the complete element
      return connectionElement;
    }
  }
}
