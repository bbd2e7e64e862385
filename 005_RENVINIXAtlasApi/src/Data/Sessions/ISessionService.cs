using RENVINIX.Atlas.Api.Core;
using SELNEVO.Core;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using RENVINIX.Atlas.Api.Configuration;
using RENVINIX.Atlas.Api.Core.Sessions;
using RENVINIX.Atlas.Api.Data.Workflows;
using RENVINIX.Atlas.Api.Model;
using Newtonsoft.Json;

namespace RENVINIX.Atlas.Api.Data.Sessions
{
    /// <summary>
    /// Central service for composite session containers and the load and unload queues, with events
    /// for every container and session change.
    /// </summary>
    public interface ISessionService
	{
		event EventHandler AllCompositeSessionContainersSetToVisibleOnTimeline;
		event EventHandler<LoadSessionSummaryEventArgs> AppendTargetSessionProcessed;
		event EventHandler<CompositeSessionControllerEventArgs> CompositeSessionColorChanged;
		event EventHandler<ContainerCompositeSessionCollectionChangedEventArgs> CompositeSessionContainerCollectionChanged;
		event EventHandler<CompositeSessionContainerControllerEventArgs> CompositeSessionContainerEventDefinitionsChanged;
		event EventHandler<CompositeSessionContainerControllerEventArgs> CompositeSessionContainerIsOnTimelineChanged;
		event EventHandler<IdentifierEventArgs<CompositeSessionContainerIdentifier>> CompositeSessionContainerRemoving;
		event EventHandler<CompositeSessionControllerEventArgs> CompositeSessionLoaded;
		event EventHandler<CompositeSessionNewDataArrivedEventArgs> CompositeSessionNewDataArrived;
		event EventHandler<CompositeSessionControllerEventArgs> CompositeSessionOffsetChanged;
		event EventHandler<CompositeSessionControllerEventArgs> CompositeSessionParametersChanged;
		event EventHandler<CompositeSessionRemovedEventArgs> CompositeSessionUnloaded;
		event EventHandler<CompositeSessionControllerEventArgs> CompositeSessionUnloading;
		event EventHandler<IdentifierEventArgs<SessionKey>> ConfigurationProcessed;
		event EventHandler<DisplayCompositeSessionContainerChangedEventArgs> DisplayCompositeSessionContainerChanged;
		event EventHandler<SessionSummaryEventArgs> LiveSessionClosed;
		event EventHandler<LiveSessionSummaryEventArgs> LiveSessionCreated;
		event EventHandler<LiveSessionSummaryEventArgs> LiveSessionUpdated;
		event EventHandler<IdentifierEventArgs<ISessionUnloadRequest>> SessionRemoved;
		event EventHandler SessionsCleared;

		/// <summary>
		/// Returns a read-only collection of all Composite Session Container controllers.
		/// </summary>
		IReadOnlyCollection<ICompositeSessionContainerController> CompositeSessionContainerControllers { get; }
		/// <summary>
		/// Unlike the Try method below, this form gives no null-on-limit contract, so check
		/// ValidateCompositeSessionContainerControllerLimit first where the limit matters.
		/// </summary>
		ICompositeSessionContainerController AddCompositeSessionContainer();
		bool CanConnectToDatabase(string connectionString);
		bool CanLoadSession(CompositeSessionContainerIdentifier compositeSessionContainerInstanceIdentifier);

		/// <summary>
		/// Gets the Composite Session Container controller associated with the specified composite session key.
		/// Returns null if the composite session key is null or if no matching controller is found.
		/// </summary>
		ICompositeSessionContainerController GetCompositeSessionContainerController(CompositeSessionKey compositeSessionKey);

		/// <summary>
		/// Gets the Composite Session Container controller associated with the UI display.
		/// Returns null if there are no matching controllers.
		/// </summary>
		ICompositeSessionContainerController GetCompositeSessionContainerControllerForDisplay(IScopeIdentity scopeIdentity);
		IList<string> GetSessionDetailItemNames(string connectionString);
		bool IsSessionInUse(SessionKey sessionKey);
		bool IsSessionLive(CompositeSessionContainerIdentifier compositeSessionContainerInstanceIdentifier, CompositeSessionIdentifier compositeSessionInstanceIdentifier);
		/// <summary>
		/// Loading is queued rather than done at once; the bool tells whether the request was
		/// accepted.
		/// </summary>
		bool QueueSessionLoadRequest(ISessionLoadRequest sessionLoadRequest, IList<string> parameterIdentifiersToLoad);
		bool QueueSessionUnloadRequest(ISessionUnloadRequest sessionUnloadRequest);
		/// <summary>
		/// Reindexing is asynchronous and can be stopped with the token.
		/// </summary>
		Task ReindexFolder(string folderPath, string connectionString, System.Threading.CancellationToken token);
		void RemoveCompositeSessionContainer(CompositeSessionContainerIdentifier compositeSessionContainerIdentifier);
		void RemoveCompositeSessionContainerControllerForDisplay(IScopeIdentity scopeIdentity);
		void ScheduleBackgroundWorkbookProcessing(Workbook workbook, IList<string> parameterIdentifiersToLoad);
		void SessionReferenceCopy(string setName);
		void SessionReferenceLoad(SessionReference sessionReference, CompositeSessionContainerIdentifier compositeSessionContainerControllerIdentifier);
		void SetAllLoadedSessionsIsOnTimeLine();
		void SetCompositeSessionVisibility(CompositeSessionContainerIdentifier compositeSessionContainerInstanceIdentifier, CompositeSessionIdentifier compositeSessionInstanceIdentifier, bool isVisible);
		void SetLoadedSessionCompositeSessionColor(ICompositeSessionController compositeSessionController);
		void SetLoadedSessionIsOnTimeLine(ICompositeSessionContainerController compositeSessionContainerController);
		void SetPrimaryCompositeSession(CompositeSessionContainerIdentifier compositeSessionContainerInstanceIdentifier, CompositeSessionIdentifier compositeSessionInstanceIdentifier);
		/// <summary>
		/// The compare lap is named by its lap id together with the key of the session it comes
		/// from.
		/// </summary>
		void SetSessionCompareMode(CompositeSessionContainerIdentifier compositeSessionContainerInstanceIdentifier, CompositeSessionIdentifier compositeSessionInstanceIdentifier, SessionCompareMode sessionCompareMode, SessionKey sessionKey, int compareLapId);

		/// <summary>
		/// Tries to add a new Composite Session Container controller.
		/// </summary>
		/// <param name="compositeSessionContainerModel">An optional model that will be applied to the controller.</param>
		/// <returns>
		/// The Composite Session Container controller.
		/// Null if the maximum collection limit has been reached.
		/// </returns>
		ICompositeSessionContainerController TryAddCompositeSessionContainer(CompositeSessionContainerModel compositeSessionContainerModel = null);
		void UnloadAllSessions();

		/// <summary>
		/// Updates the Composite Session Container controller for UI display.
		/// </summary>
		/// <exception cref="ArgumentNullException">CompositeSessionContainerController</exception>
		bool UpdateCompositeSessionContainerControllerForDisplay(IScopeIdentity scopeIdentity, ICompositeSessionContainerController controller);
		bool ValidateCompositeSessionContainerControllerLimit();
	}
}
