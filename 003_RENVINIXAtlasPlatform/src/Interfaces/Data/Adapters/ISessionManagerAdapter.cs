using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Platform.Interfaces.Data.Sessions;
using SELNEVO.Core;
using MESL.SqlRace.Domain;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SessionCompareMode = RENVINIX.Atlas.Api.Data.Sessions.SessionCompareMode;

namespace RENVINIX.Atlas.Platform.Interfaces.Data.Adapters
{
    /// <summary>
    /// Adapter interacting with the SessionManager, loading and plotting sessions, as well as plotting the associated files.
    /// The SessionManager is an SQLRace object and contains all methods which will be needed to plot a session, and interrogate its data.
    /// </summary>
    interface ISessionManagerAdapter : IDisposable
    {
        /// <summary>
        /// Raised once a session's configuration has been processed, with that session's key.
        /// </summary>
        event EventHandler<IdentifierEventArgs<SessionKey>> ConfigurationProcessed;
        /// <summary>
        /// The Session Manager has raised an event indicating that a Live Session has been closed.
        /// </summary>
        event EventHandler<SessionSummaryEventArgs> LiveSessionClosed;
        /// <summary>
        /// Raised when a live session is created.
        /// </summary>
        event EventHandler<LiveSessionSummaryEventArgs> LiveSessionCreated;
        /// <summary>
        /// This event is raised when there is a change for this live session. The presentation layer should request an updated session, if they would like new data.
        /// </summary>
        event EventHandler<LiveSessionSummaryEventArgs> LiveSessionUpdated;
        /// <summary>
        /// Open composite session containers, keyed by container key; the create and remove methods
        /// change this dictionary.
        /// </summary>
        IDictionary<CompositeSessionContainerKey, ICompositeSessionContainerAdapter> CompositeSessionContainers { get; }

        /// <summary>
        /// Whether the session manager has been initialised.
        /// </summary>
        bool IsInitialised { get; }
        /// <summary>
        /// Checks whether the database in the connection string can be reached.
        /// </summary>
        bool CanConnectToDatabase(string connectionString);
        /// <summary>
        /// Closes the given client session.
        /// </summary>
        void CloseSession(IClientSession clientSession);
        /// <summary>
        /// Makes a new container and adds it to CompositeSessionContainers.
        /// </summary>
        ICompositeSessionContainerAdapter CreateCompositeSessionContainer();
        /// <summary>
        /// Only the parameters named in parametersToLoad are loaded.
        /// </summary>
        ISessionAdapter CreateSessionAdapter(IClientSession clientSession, IList<string> parametersToLoad);
        /// <summary>
        /// Find the summary of a session given its key and database connection information.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="connectionString"></param>
        /// <returns></returns>
        ISessionSummaryAdapter FindSummaryBy(SessionKey key, string connectionString);
        /// <summary>
        /// Get the composite session container with the given key.
        /// </summary>
        /// <param name="compositeSessionContainerKey"></param>
        /// <returns></returns>
        ICompositeSessionContainerAdapter GetCompositeContainer(CompositeSessionContainerKey compositeSessionContainerKey);
        /// <summary>
        /// <para>
        /// Given the unique Key of the session and database connection information, returns a loaded session (with specified parameters including parameter data).
        /// </para>
        /// </summary>
        /// <param name="sessionKey"></param>
        /// <param name="connectionString"></param>
        /// <param name="parametersToLoad"></param>
        /// <param name="associateKeys"></param>
        /// <param name="associateConnectionStrings"></param>
        /// <returns></returns>
        ISessionAdapter Load(SessionKey sessionKey, string connectionString, IList<string> parametersToLoad, IReadOnlyList<SessionKey> associateKeys = null, IReadOnlyList<string> associateConnectionStrings = null);
        /// <summary>
        /// <para>
        /// Given the unique Key of the session and database connection information, returns a client session (in progress session) for the specified metadata.
        /// Note that the database may not have been fully populated i.e. the requested session is in progress.
        /// </para>
        /// </summary>
        /// <param name="key"></param>
        /// <param name="connectionString"></param>
        /// <returns></returns>
        IClientSessionAdapter Load(SessionKey key, string connectionString);
        /// <summary>
        /// Makes the given composite session primary within its container.
        /// </summary>
        void PromoteSessionToPrimary(CompositeSessionContainerKey compositeSessionContainerKey, CompositeSessionKey compositeSessionkey);
        /// <summary>
        /// <para>Reindex this folder - either because a request has been made, or it's automatic i.e. a file within the folder has changed.</para>
        /// <para>If reindexing a local session folder, will do a Parallel foreach thread to load all the files in the folder simultaneously, and loads the summaries.</para>
        /// <para>The returned table is updated with the latest load process for each key once complete.</para>
        /// </summary>
        /// <param name="folderPath"></param>
        /// <param name="connectionString"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        Task ReindexFolder(string folderPath, string connectionString, System.Threading.CancellationToken token);
        /// <summary>
        /// Removes the container from CompositeSessionContainers.
        /// </summary>
        void RemoveCompositeSessionContainer(CompositeSessionContainerKey compositeSessionContainerKey);
        /// <summary>
        /// Sets the compare mode of one composite session in a container; compareLapId is required
        /// here, though the container method takes it as optional.
        /// </summary>
        void SetSessionCompareMode(CompositeSessionContainerKey compositeSessionContainerKey, CompositeSessionKey compositeSessionKey, SessionCompareMode sessionCompareMode, SessionKey sessionKey, int compareLapId);
        /// <summary>
        /// Initialise the SessionManager (based on the contents of the initialisation file).
        /// This needs to be completed before any interrogation is possible.
        /// </summary>
        void InitialiseSessionManager();
        /// <summary>
        /// Loads a session from a remote service. The web socket address is optional.
        /// </summary>
        Task<ISessionAdapter> LoadServiceSessionAsync(Uri baseUri, Uri optionalWebSocketUri, string identity, SessionKey sessionKey, IList<string> parametersToLoad, IReadOnlyList<string> associateIdentities = null);

			  /// <summary>
			  /// Given the session key and connection string, obtains exports of the data requested.
			  /// </summary>
			  /// <param name="sessionKey"></param>
			  /// <param name="connectionString"></param>
			  /// <returns></returns>
			  IFragmentedMemoryStreamAdapter ExportSession(string connectionString, SessionKey sessionKey, string filePath, IReadOnlyList<string> parametersToExport, IReadOnlyList<int> lapsToExport, long? customStartTime, long? customEndTime, bool exportEvents, bool exportErrors, bool exportMarkers, bool exportSessionConstants, uint consortiumId, string sessionIdentifier, Action<int> progress);
        /// <summary>
        /// Short form that exports the whole session, with no filters and no progress callback.
        /// </summary>
        IFragmentedMemoryStreamAdapter ExportSession(SessionKey sessionKey, string connectionString);

        /// <summary>
        /// <para>Import the session (into by destination connection string) from the specified static trace file (sim or session file).</para>
        /// </summary>
        /// <param name="connectionString"></param>
        /// <param name="importStream">Stream containing imported file (after it has been imported from the service)</param>
        /// <param name="key"></param>
        /// <param name="progress"></param>
        /// <returns>The SessionKey of the newly imported session</returns>
        SessionKey ImportSession(string connectionString, System.IO.Stream importStream, SessionKey key, Action<int> progress);

        /// <summary>
        /// Returns the associate sessions that are active for the given master session, keyed by
        /// session key.
        /// </summary>
        IDictionary<SessionKey, ISessionAdapter> GetActiveAssociateSessions(Session master);

        /// <summary>
        /// Returns the version of the database in the connection string.
        /// </summary>
        string GetDatabaseVersion(string connectionString);
        /// <summary>
        /// Maps each session data item name to the values it holds in that database.
        /// </summary>
        IReadOnlyDictionary<string, List<string>> GetSessionDataItemNamesAndValues(string connectionString);
        /// <summary>
        /// Picks, from the selected parameters, those that are only in the master session.
        /// </summary>
        List<string> GetMasterSessionOnlyParams(IReadOnlyList<string> selectedParams, Session masterSession);
        /// <summary>
        /// Returns the names of the session data items in that database.
        /// </summary>
        IList<string> GetSessionDataItems(string connectionString);
    }

    /// <summary>
    /// Adds markers that are not saved with the session.
    /// </summary>
    public interface ISessionMarkerServiceAdapter
    {
        /// <summary>
        /// Adds a marker at the given start time to the session given by the key.
        /// </summary>
        void AddTransientMarker(SessionKey sessionKey, long markerStartTime, string label, string description);
    }
}
