using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Threading.Tasks;
using RENVINIX.Atlas.Api.Core;
using RENVINIX.Atlas.Api.Core.Sessions;
using RENVINIX.Atlas.Api.Data.Errors;
using RENVINIX.Atlas.Api.Data.Errors.Interfaces;
using RENVINIX.Atlas.Api.Data.Events;
using RENVINIX.Atlas.Api.Data.Events.Interfaces;
using RENVINIX.Atlas.Api.Data.Panning;
using RENVINIX.Atlas.Api.Data.Parameters;
using RENVINIX.Atlas.Api.Model;
using RENVINIX.Atlas.Api.Data.Zoom;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Api.Data.Sessions
{
	/// <summary>
	/// Controller for one composite session, which groups one or more session controllers that
	/// share a timebase, cursor point, laps and markers. Disposing it ends its use by the caller.
	/// </summary>
	public interface ICompositeSessionController : IDisposable
	{
		bool AutoFitLaps { get; }
		double AutoFitLimit { get; }
		uint TeamId { get; }
		bool CanUndoZoom { get; }
		AtlasColor Color { get; set; }
		
		/// <summary>
		/// The ID of the lap to be used to compare against.
		/// </summary>
		int CompareLapId { get; }
		
		/// <summary>
		/// Get LapNumber by CompareLapId
		/// </summary>
		/// <returns>LapNumber</returns>
		short CompareLapNumber { get; }
		
		/// <summary>
		/// The Session Key identifying the session the compare lap comes from.
		/// </summary>
		SessionKey CompareLapSessionKey { get; }
		
		/// <summary>
		/// Identifies the container this composite session belongs to; InstanceIdentifier
		/// identifies the composite session itself.
		/// </summary>
		CompositeSessionContainerIdentifier CompositeSessionContainerInstanceIdentifier { get; }
		CompositeSessionMode CompositeSessionMode { get; set; }
		CompositeSessionModel CompositeSessionModel { get; }
		long DefaultOffset { get; }
		bool Enabled { get; }
		long EndTime { get; }
		/// <summary>
		/// Immutable lists can be read while new errors or markers arrive, because a change
		/// replaces the list rather than editing it.
		/// </summary>
		IImmutableList<IErrorDefinition> ErrorDefinitions { get; }
		IImmutableList<ErrorData> Errors { get; }
		bool ErrorsSynchronizing { get; }

        /// <summary>
        /// Gets the Event Data for the current timebase.
        /// </summary>
        IEventDataResult EventDataResult { get; }
		IReadOnlyList<IEventDefinition> EventDefinitions { get; }
		IReadOnlyCollection<IEventData> Events { get; }
		string Identifier { get; }
		CompositeSessionIdentifier InstanceIdentifier { get; }
		bool IsAvailable { get; }
		bool IsDisposed { get; }
		bool IsPrimary { get; }
		bool IsReferenceCursorEnabled { get; set; }
		bool IsRemoving { get; set; }
		bool IsVisible { get; }
		CompositeSessionKey Key { get; }
		
		/// <summary>
		/// The list of laps have been notified to the composite session and whose session have been loaded
		/// </summary>
		IReadOnlyList<ILap> Laps { get; }
		ManualOffset ManualOffset { get; set; }
		
		/// <summary>
		/// The markers added and whose session have been loaded
		/// </summary>
		IImmutableList<(IMarker marker, SessionKey sessionKey)> Markers { get; }
		IReadOnlyList<IParameterGroup> ParameterGroups { get; }
		IReadOnlyList<IParameter> Parameters { get; }
		/// <summary>
		/// Point is the cursor position and ReferencePoint the second cursor, both on the same time
		/// axis as StartTime and EndTime.
		/// </summary>
		long Point { get; }
		bool RainbowModeEnabled { get; set; }
		long ReferencePoint { get; }

        /// <summary>
        /// Gets the Session Compare Mode for the session.
        /// </summary>
		SessionCompareMode SessionCompareMode { get; }
		
		/// <summary>
		/// The sessions contained for the composite session, this also ensure that the primary session is always the first one of the list
		/// </summary>
		IReadOnlyList<ISessionController> SessionControllers { get; }
		DateTime SessionEpochDate { get; }
		ISessionSummary SessionSummary { get; }
		
		/// <summary>
		/// The name of the set defined by the user.
		/// </summary>
		string SetAlias { get; set; }
		
		AtlasColor SetColor { get; set; }
		int SetNumber { get; set; }
		long StartTime { get; }
		SessionState State { get; }
		IDataRange Timebase { get; }
		bool TraceVisibility { get; set; }
		/// <summary>
		/// Holds earlier zoom ranges for undo; CanUndoZoom reports whether there are any.
		/// </summary>
		IList<ZoomItem> ZoomHistory { get; }
		void AddOrUpdateMarker(IMarker marker, SessionKey sessionKey);
		void RemoveMarker(IMarker marker, SessionKey sessionKey);
		/// <summary>
		/// Works out a zoom range without applying it; pass the result to SetTimebase to apply it.
		/// The overload without start and end works from the current timebase.
		/// </summary>
		IDataRange CalculateZoomTimebase(long timebaseStart, long timebaseEnd, bool isMouseZoom, bool isPanning, bool zoomIn);
		IDataRange CalculateZoomTimebase(bool isMouseZoom, bool isPanning, bool zoomIn);

		/// <summary>
		/// Gets the events data for the selected timebase.
		/// </summary>
		Task<IEventDataResult> GetEventDataAsync(IDataRange range);
		ILap GetFastestLap();
		/// <summary>
		/// Laps can be looked up by identifier string, by lap number, or by lap id together with
		/// its session key, since lap ids are only matched within one session.
		/// </summary>
		ILap GetLap(string lapIdentifier);
		ILap GetLap(short lapNumber);
		ILap GetLap(int lapId, SessionKey sessionKey);
		IDataRange GetLapRangeUnderCurrentPoint();
		IDataRange GetLapRangeUnderPoint(long timestamp);
		IEnumerable<ILap> GetLapsForCurrentTimebase();
		IEnumerable<ILap> GetLapsInRange(IDataRange range);
		/// <summary>
		/// Get lap in current timebase or reference timebase
		/// </summary>
		/// <returns>The lap that intersects with current point or reference point</returns>
		ILap GetLapUnderCurrentPoint();
		ILap GetLapUnderPoint(long timestamp);
		IParameter GetParameterByIdentifier(string identifier);

		string GetParameterWithoutConsiderAppId(string name);
		IEnumerable<string> GetParameterIdentifiers();
		IList<IParameter> GetParametersForGroup(string groupIdentifier);
		IDataRange GetReferenceDataRange();
		IDataRange GetSessionRange();
		/// <summary>
		/// Clamps a requested start and end to a usable range, optionally also applying the maximum
		/// zoom check.
		/// </summary>
		IDataRange GetValidRange(long start, long end, bool checkMaximumZoom);
		void InitializeParameters();
		void MoveToNextLap();
		void MoveToPreviousLap();
		void MoveToSessionEnd();
		void MoveToSessionStart();
		void NotifyShowFunctionsChanged(bool showFunctions);
		void NotifyShowSlowRowParametersChanged(bool showSlowRowParameters);
		void NotifyShowVirtualParametersChanged(bool showVirtualParameters);
		/// <summary>
		/// Changes which session comes first in SessionControllers and raises
		/// PrimarySessionChanged.
		/// </summary>
		void PromoteSessionToPrimary(SessionKey sessionKey);
		void ReleaseColor();
		/// <summary>
		/// forceRefresh lets a caller request a refresh even when the point may be unchanged.
		/// </summary>
		void SetPoint(long point, bool forceRefresh = false);
		void SetPointForGearShift(long point);
		void SetReferencePoint(long referencePoint);
		/// <summary>
		/// Takes the start time of the primary session, so offsets are measured against it.
		/// </summary>
		void SetSessionOffset(long primarySessionStartTime);
		/// <summary>
		/// Live sessions are checked against a maximum zoom by default; pass false to skip that
		/// check.
		/// </summary>
		void SetTimebase(long start, long end, bool checkLiveMaximumZoom = true);
		void SetTimebase(IDataRange timebase, bool checkLiveMaximumZoom = true);
		void SetTimebase(ILap lap);
		void SetTimebaseToAllLaps();
		/// <summary>
		/// Returns a bool because there may be no fastest lap to move to.
		/// </summary>
		bool SetTimebaseToFastestLap();
		void SetTimebaseToFirstLap();
		void SetTimeBaseToLap(int lap);
		void SetTimeBaseToLapId(int lapId, SessionKey sessionKey);
		/// <summary>
		/// The start and end laps may come from different sessions, so each lap id carries its own
		/// session key.
		/// </summary>
		void SetTimeBaseToLaps(int startLapId, SessionKey startLapSessionKey, int endLapId, SessionKey endLapSessionKey);
		void SetTimebaseToTimedLaps();
		void SyncMarkers(SessionKey sessionKey);
		void ZoomIn(PanningState panningState);
		void ZoomOut(PanningState panningState);
		event EventHandler<ColorChangedEventArgs> ColorPropertyChanged;
		event EventHandler EndTimeChanged;
		event EventHandler ErrorDefinitionsChanged;
		event EventHandler ErrorsSynchronized;
		event EventHandler<SessionEventDataEventArgs> EventDataAdded;
		event EventHandler<SessionEventsDataResultEventArgs> EventDataResultChanged;
		event EventHandler EventDefinitionsChanged;
		event EventHandler EventsSynchronized;
		event EventHandler<IsReferenceCursorEnabledChangedEventArgs> IsReferenceCursorEnabledChanged;
		event EventHandler<IsVisibleChangedEventArgs> IsVisibleChanged;
		event EventHandler LapsRebuilt;
		event EventHandler MarkerAdded;
		event EventHandler<NewDataArrivedEventArgs> NewDataArrived;
		event EventHandler<NewFastestLapEventArgs> NewFastestLap;
		event EventHandler<SessionNotAvailableEventArgs> NotAvailable;
		event EventHandler<OffsetChangedEventArgs> OffsetChanged;
		event EventHandler ParametersChanged;
		event EventHandler<PointChangedEventArgs> PointChanged;
		event EventHandler<PrimarySessionChangedEventArgs> PrimarySessionChanged;
		event EventHandler<PointChangedEventArgs> ReferencePointChanged;
		event EventHandler<SessionAddedEventArgs> SessionAdded;
		event EventHandler<SessionDetailChangedEventArgs> SessionDetailChanged;
		event EventHandler<SessionRemovedEventArgs> SessionRemoved;
		event EventHandler<ShowParameterGroupEventArgs> ShowFunctionsChanged;
		event EventHandler<ShowParameterGroupEventArgs> ShowSlowRowParametersChanged;
		event EventHandler<ShowParameterGroupEventArgs> ShowVirtualParametersChanged;
		event EventHandler StartTimeChanged;
		event EventHandler<SessionStateChangedEventArgs> StateChanged;
		event EventHandler<TimebaseChangedEventArgs> TimebaseChanged;
	}
}
