/*
 * Declares the internal service that owns composite session containers and the sessions loaded
 * into them. Callers add or remove containers, load sessions through a request, unload one or all,
 * and set visibility, primary status and compare mode, each addressed by container identifier and,
 * where needed, composite session identifier. Listeners follow changes through events covering the
 * container collection, composite session loading, unloading, state and new data, and live
 * sessions. It also answers database queries by connection string and reindexes a folder
 * asynchronously.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Threading;
using System.Threading.Tasks;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Core.Sessions;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Data.Workflows;
using RENVINIX.Atlas.Api.Model;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Platform.Interfaces.Data.Sessions
{
    internal interface ISessionManager
    {
        event EventHandler<ContainerCompositeSessionCollectionChangedEventArgs> CompositeSessionContainerCollectionChanged;
        event EventHandler<CompositeSessionContainerControllerEventArgs> CompositeSessionContainerEventDefinitionsChanged;
        event EventHandler<CompositeSessionControllerEventArgs> CompositeSessionContainerOffsetChanged;
        event EventHandler<IdentifierEventArgs<CompositeSessionContainerIdentifier>> CompositeSessionContainerRemoving;
        event EventHandler<CompositeSessionControllerEventArgs> CompositeSessionLoaded;
        event EventHandler<CompositeSessionNewDataArrivedEventArgs> CompositeSessionNewDataArrived;
        event EventHandler<CompositeSessionControllerEventArgs> CompositeSessionParametersChanged;
        event EventHandler<SessionStateChangedEventArgs> CompositeSessionStateChanged;
        event EventHandler<CompositeSessionRemovedEventArgs> CompositeSessionUnloaded;
        event EventHandler<CompositeSessionControllerEventArgs> CompositeSessionUnloading;
        event EventHandler<IdentifierEventArgs<SessionKey>> ConfigurationProcessed;
        event EventHandler<SessionSummaryEventArgs> LiveSessionClosed;
        event EventHandler<LiveSessionSummaryEventArgs> LiveSessionCreated;
        event EventHandler<LiveSessionSummaryEventArgs> LiveSessionUpdated;
        /// <summary>
        /// SessionsCleared uses the plain EventHandler, unlike the other events, which carry typed
        /// arguments.
        /// </summary>
        event EventHandler SessionsCleared;

        /// <summary>
        /// The read-only collection exposes no mutation, so callers add or remove containers
        /// through the methods below.
        /// </summary>
        IReadOnlyCollection<ICompositeSessionContainerController> CompositeSessionContainerControllers { get; }

        /// <summary>
        /// The model is optional and defaults to null; the controller of the new container is
        /// returned.
        /// </summary>
        ICompositeSessionContainerController AddCompositeSessionContainer(CompositeSessionContainerModel compositeSessionContainerModel = null);
        bool CanConnectToDatabase(string connectionString);
        IList<string> GetSessionDataItemNames(string connectionString);
        IReadOnlyDictionary<string, List<string>> GetSessionDataItemNamesAndValues(string connectionString);
        bool IsValidCompositeSession(CompositeSessionContainerIdentifier containerInstanceIdentifier, CompositeSessionIdentifier compositeSessionInstanceIdentifier);
        bool IsValidCompositeSessionContainer(CompositeSessionContainerIdentifier containerInstanceIdentifier);
        ISessionLoadResult LoadSession(ISessionLoadRequest sessionLoadRequest);
        /// <summary>
        /// Returns a Task and accepts a cancellation token, so reindexing can run asynchronously
        /// and be cancelled.
        /// </summary>
        Task ReindexFolder(string folderPath, string connectionString, CancellationToken token);
        void RemoveCompositeSessionContainer(CompositeSessionContainerIdentifier compositeSessionContainerInstanceIdentifier);
        void SetCompositeSessionVisibility(CompositeSessionContainerIdentifier containerInstanceIdentifier, CompositeSessionIdentifier compositeSessionInstanceIdentifier, bool isVisible);
        void SetPrimaryCompositeSession(CompositeSessionContainerIdentifier containerInstanceIdentifier, CompositeSessionIdentifier compositeSessionInstanceIdentifier);
        /// <summary>
        /// Takes a session key and a lap identifier together with the compare mode.
        /// </summary>
        void SetSessionCompareMode(CompositeSessionContainerIdentifier containerInstanceIdentifier, CompositeSessionIdentifier compositeSessionInstanceIdentifier, SessionCompareMode sessionCompareMode, SessionKey sessionKey, int compareLapId);
        void UnloadAllSessions();
        /// <summary>
        /// The longer overload also names a single session inside the composite session; both take
        /// a flag for unloading a container left empty.
        /// </summary>
        void UnloadSession(CompositeSessionContainerIdentifier compositeSessionContainerInstanceIdentifier, CompositeSessionIdentifier compositeSessionInstanceIdentifier, bool unloadEmptyCompositeSessionContainer);
        void UnloadSession(CompositeSessionContainerIdentifier compositeSessionContainerInstanceIdentifier, CompositeSessionIdentifier compositeSessionInstanceIdentifier, SessionIdentifier sessionInstanceIdentifier, bool unloadEmptyCompositeSessionContainer);
    }
}
