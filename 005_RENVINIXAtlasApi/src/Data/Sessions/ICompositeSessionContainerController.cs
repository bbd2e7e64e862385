using RENVINIX.Atlas.Api.AxisMapping;
using RENVINIX.Atlas.Api.Core;
using RENVINIX.Atlas.Api.Core.Sessions;
using RENVINIX.Atlas.Api.Core.System;
using RENVINIX.Atlas.Api.Data.Parameters;
using RENVINIX.Atlas.Api.Data.Panning;
using RENVINIX.Atlas.Api.Model;
using SELNEVO.Core;
using System;
using System.Collections.Generic;

namespace RENVINIX.Atlas.Api.Data.Sessions
{
	/// <summary>
	/// Contract for a container that groups the composite sessions shown together on displays. One
	/// composite session is primary, and the others are compared against it. The container also
	/// owns the panner, the offsets and the lap auto-fit settings for its sessions.
	/// </summary>
	public interface ICompositeSessionContainerController : IDisposable
	{
		/// <summary>
		/// Fired when the alias changes.
		/// </summary>
		event EventHandler<ValueChangedEventArgs<string>> AliasChanged;

		/// <summary>
		/// Fired when a composite session has been added
		/// </summary>
		event EventHandler<CompositeSessionAddedEventArgs> CompositeSessionAdded;

		/// <summary>
		/// Fired when a composite session's auto fit state has been changed.
		/// </summary>
		event EventHandler<CompositeSessionAutoFitChangedEventArgs> CompositeSessionAutoFitChanged;

		/// <summary>
		/// Fired when a any composite session's compare mode has changed.
		/// </summary>
		event EventHandler<SessionCompareModeArgs> CompositeSessionCompareModeChanged;

		/// <summary>
		/// Fired when a composite session's enabled states has been changed.
		/// </summary>
		event EventHandler<CompositeSessionControllerEventArgs> CompositeSessionEnabledChanged;

		/// <summary>
		/// Fired when a composite session's load state is set to loaded
		/// </summary>
		event EventHandler<CompositeSessionControllerEventArgs> CompositeSessionLoaded;

		/// <summary>
		/// Fired when a new data message is received from OCS for this composite element.
		/// </summary>
		event EventHandler<CompositeSessionNewDataArrivedEventArgs> CompositeSessionNewDataArrived;

		/// <summary>
		/// Fired when a composite session is offset by another composite session's timed value.
		/// </summary>
		event EventHandler<CompositeSessionControllerEventArgs> CompositeSessionOffsetChanged;

		/// <summary>
		/// Fired when composite session's order has changed.
		/// </summary>
		event EventHandler CompositeSessionOrderChanged;

		/// <summary>
		/// Fired when a composite element is removed.
		/// </summary>
		event EventHandler<CompositeSessionRemovedEventArgs> CompositeSessionRemoved;

		/// <summary>
		/// Raised before a composite session is removed, so handlers can still reach it.
		/// CompositeSessionRemoved follows once removal is complete.
		/// </summary>
		event EventHandler<CompositeSessionRemovedEventArgs> CompositeSessionRemoving;

		/// <summary>
		/// Fired when a composite session's load state is set to unloaded
		/// </summary>
		event EventHandler<CompositeSessionRemovedEventArgs> CompositeSessionUnloaded;

		/// <summary>
		/// Fired when a composite session's load state is set to unloading
		/// </summary>
		event EventHandler<CompositeSessionControllerEventArgs> CompositeSessionUnloading;

		/// <summary>
		/// Fired when the error definitons for the primary composite session has changed.
		/// </summary>
		event EventHandler<CompositeSessionContainerControllerEventArgs> ErrorDefinitionsChanged;

		/// <summary>
		/// Fired when the event definitions for the primary composite session have changed.
		/// </summary>
		event EventHandler<CompositeSessionContainerControllerEventArgs> EventDefinitionsChanged;

		/// <summary>
		/// Fired when the IsOnTimelint has changed.
		/// </summary>
		event EventHandler<ValueChangedEventArgs<bool>> IsOnTimelineChanged;

		/// <summary>
		/// Fired when the panner state has changed.
		/// </summary>
		event EventHandler<PannerStateChangedEventArgs> PannerStateChanged;

		/// <summary>
		/// Fired when the parameters for the composite session have changed.
		/// </summary>
		event EventHandler<CompositeSessionControllerEventArgs> ParametersChanged;
		/// <summary>
		/// Occurs after the primary composite session has changed.
		/// </summary>
		event EventHandler<PrimaryCompositeSessionChangedEventArgs> PrimaryCompositeSessionChanged;

		/// <summary>
		/// Fired when the primary composite session event data result has changed.
		/// </summary>
		event EventHandler<SessionEventsDataResultEventArgs> PrimaryCompositeSessionEventDataResultChanged;

		/// <summary>
		/// Occurs when the IsReferenceCursorEnabled flag has changed.
		/// </summary>
		event EventHandler<IsReferenceCursorEnabledChangedEventArgs> PrimaryCompositeSessionIsReferenceCursorEnabledChanged;

		/// <summary>
		/// Occurs when the pointer has changed on the primary composite session.
		/// </summary>
		event EventHandler<PointChangedEventArgs> PrimaryCompositeSessionPointChanged;

		/// <summary>
		/// Occurs when the reference pointer has changed on the primary composite session.
		/// </summary>
		event EventHandler<PointChangedEventArgs> PrimaryCompositeSessionReferencePointChanged;

		/// <summary>
		/// Fired when the state of the primary composite session has changed.
		/// </summary>
		event EventHandler<SessionStateChangedEventArgs> PrimaryCompositeSessionStateChanged;

		/// <summary>
		/// Fired when the session on the primary composite session has changed.
		/// </summary>
		event EventHandler<TimebaseChangedEventArgs> PrimaryCompositeSessionTimebaseChanged;
		/// <summary>
		/// Fired when the primary session of the primary composite session has changed.
		/// </summary>
		event EventHandler<PrimarySessionChangedEventArgs> PrimarySessionChanged;

		/// <summary>
		/// Fired when the session on the secondary composite session has changed.
		/// </summary>
		event EventHandler<TimebaseChangedEventArgs> SecondaryCompositeSessionTimebaseChanged;

		/// <summary>
		/// Fired when the set color of the composite session has changed.
		/// </summary>
		event EventHandler<ValueChangedEventArgs<AtlasColor>> SetColorChanged;

		/// <summary>
		/// Fired when the set number of the composite session has changed.
		/// </summary>
		event EventHandler<ValueChangedEventArgs<int>> SetNumberChanged;

		/// <summary>
		/// Fired when parameter properties on composite session set to default.
		/// </summary>
		event EventHandler<CompositeSessionControllerEventArgs> ParameterPropertiesSetToDefault;

		/// <summary>
		/// Fired when parameter properties on composite session set to primary.
		/// </summary>
		event EventHandler<CompositeSessionControllerEventArgs> ParameterPropertiesSetToPrimary;

		/// <summary>
		/// Gets or sets the alias of the container.
		/// </summary>
		string Alias
		{
			// Optional user name for the container. DisplayName combines it with the display
			// index.
			get;
			set;
		}

		/// <summary>
		/// Gets the composite session container model.
		/// </summary>
		CompositeSessionContainerModel CompositeSessionContainerModel
		{
			// Model behind this container.
			get;
		}

		/// <summary>
		/// Gets a read-only list of the composite sessions.
		/// </summary>
		IReadOnlyList<ICompositeSessionController> CompositeSessions
		{
			// Composite sessions held by this container, as a read-only list.
			get;
		}

		/// <summary>
		/// Get or set the current load state of the collection of composite sessions.
		/// </summary>
		SessionLoadState CurrentState
		{
			// Load state of the whole collection of composite sessions.
			get;
			set;
		}

		/// <summary>
		/// Gets or sets a flag for this collection's display index.
		/// </summary>
		bool DisplayIndex
		{
			// A flag, not a number. It controls whether the display index appears in DisplayName.
			get;
			set;
		}

		/// <summary>
		/// Gets the display name of this collection.
		/// ie. display index and alias (if any)
		/// </summary>
		string DisplayName
		{
			// Derived from the display index and the alias, so it changes when either one does.
			get;
		}

		/// <summary>
		/// Gets whether the display is in compare mode i.e. more than one session included.
		/// </summary>
		bool InCompareMode
		{
			// True when more than one session is included.
			get;
		}


		Dictionary<CompositeSessionKey, int> IndexedCompositeSessions
		{
			// Maps each composite session key to its position in the container. Positions change
			// when MoveCompositeSession reorders sessions.
			get;
		}

		/// <summary>
		/// Gets the instance identifier for this container.
		/// </summary>
		CompositeSessionContainerIdentifier InstanceIdentifier
		{
			// Instance identifier of this container.
			get;
		}

		/// <summary>
		/// Gets or Sets whether the controller is set active or not.
		/// </summary>
		bool IsActive
		{
			get;
			// Whether the container is currently the active one.
			set;
		}

		/// <summary>
		/// Gets a flag indicating whether this is in use by any displays.
		/// </summary>
		bool IsAssociatedToDisplays
		{
			get;
			// Whether any display is currently using this container.
			set;
		}

		/// <summary>
		/// Gets a value indicating whether [is on timeline].
		/// </summary>
		/// <value>
		/// <c>true</c> if [is on timeline]; otherwise, <c>false</c>.
		/// </value>
		bool IsOnTimeline
		{
			get;
			// Changing this value raises IsOnTimelineChanged.
			set;
		}

		/// <summary>
		/// Whether the container stays pinned on the timeline.
		/// </summary>
		bool IsPinnedOnTimeline
		{
			get;
			set;
		}

		/// <summary>
		/// Gets the key for this instance, unique to this scope.
		/// </summary>
		CompositeSessionContainerKey Key
		{
			// Key for the container, unique within its scope.
			get;
		}


		/// <summary>
		/// Gets the parameter groups.
		/// </summary>
		IEnumerable<IParameterGroup> ParameterGroups
		{
			// Parameter groups of the container. UpdateParameterGroups replaces them.
			get;
		}

		/// <summary>
		/// Gets the read-only list of parameters.
		/// </summary>
		IReadOnlyList<IParameterSet> Parameters
		{
			// Parameter sets of the container, as a read-only list.
			get;
		}

		/// <summary>
		/// Gets the primary composite session instance.
		/// </summary>
		/// <returns>Primary composite session.</returns>
		ICompositeSessionController PrimaryCompositeSession
		{
			// Session that the others are compared against. Check
			// IsPrimaryCompositeSessionAvailable before using it.
			get;
		}

		/// <summary>
		/// Gets or sets the set color.
		/// </summary>
		AtlasColor SetColor
		{
			get;
			// Changing this value raises SetColorChanged.
			set;
		}

		/// <summary>
		/// Gets or sets the set flag.
		/// </summary>
		string SetFlag
		{
			get;
			// Flag text for the set.
			set;
		}

		/// <summary>
		/// Gets or sets the set number.
		/// </summary>
		int SetNumber
		{
			get;
			// Changing this value raises SetNumberChanged.
			set;
		}

		/// <summary>
		/// Sets the panner state to match the drag delta.
		/// </summary>
		void DragPanner(long currentDelta, IXAxisMappingInstance xAxisMappingInstance);

		/// <summary>
		/// Steps the session forward along the given axis mapping and returns the resulting
		/// position.
		/// </summary>
		long ForwardSession(IXAxisMappingInstance xAxisMappingInstance);

		/// <summary>
		/// Gets a specific composite session instance.
		/// </summary>
		/// <param name="compositeSessionKey">The key of the composite session.</param>
		/// <returns>A composite controller for the given composite session, or null if not found.</returns>
		ICompositeSessionController GetCompositeSession(CompositeSessionKey compositeSessionKey);

		/// <summary>
		/// Gets the container icon colour.
		/// </summary>
		/// <param name="defaultColor">The default colour to be used if not set.</param>
		AtlasColor GetContainerIconColor(AtlasColor defaultColor);

		/// <summary>
		/// Returns the parameter sets that belong to the group with the given identifier.
		/// </summary>
		IList<IParameterSet> GetParametersForGroup(string groupIdentifier);

		/// <summary>
		/// Returns True if the composite session is playing at a zero rate.
		/// </summary>
		bool IsPaused();

		/// <summary>
		/// Returns true is there is a primary composite session available to be examined
		/// </summary>
		bool IsPrimaryCompositeSessionAvailable();

		/// <summary>
		/// Adjusts the order index for the primary composite session.
		/// </summary>
		/// <param name="identifier">The identifier for the composite session sample request.</param>
		/// <param name="newIndex">New order indext to be used.</param>
		void MoveCompositeSession(CompositeSessionIdentifier identifier, int newIndex);

		/// <summary>
		/// Moves session across to the session's gears change masks
		/// </summary>
		/// <param name="moveToPrevious">Moves to the previous movement mask, or the next gear change mask</param>
		void MoveToGearShift(bool moveToPrevious);

		/// <summary>
		/// Moves session across to the related mask.
		/// </summary>
		/// <param name="moveToPrevious">Moves to the previous movement mask, or the next event tracking mask</param>
		void MoveToEventTrackingMask(bool moveToPrevious);

		/// <summary>
		/// Notify the container that a composite session has been loaded.
		/// </summary>
		/// <param name="compositeSessionController">The composite session that has been loaded.</param>
		void NotifyCompositeSessionLoaded(ICompositeSessionController compositeSessionController);

		/// <summary>
		/// Gets the rate at which the panner is panning.
		/// </summary>
		double PannerRate();

		/// <summary>
		/// Gets the PanningState.
		/// </summary>
		PanningState PannerState();

		/// <summary>
		/// Pauses/stops the panner.
		/// </summary>
		void PausePanner();

		/// <summary>
		/// Restarts the panner.
		/// </summary>
		void PlayPanner();

		/// <summary>
		/// Restarts the panner using the given axis mapping.
		/// </summary>
		void PlayPanner(IXAxisMappingInstance xAxisMappingInstance);

		/// <summary>
		/// Starts the panner at the give rate.
		/// </summary>
		/// <param name="rate">The rate to play/pan at.</param>
		/// <param name="xAxisMappingInstance">The X axis mapping instance given for the graph.</param>
		void PlayPanner(double rate, IXAxisMappingInstance xAxisMappingInstance);

		/// <summary>
		/// Removes this container's entries from the PDA cache.
		/// </summary>
		void RemoveFromPdaCache();

		/// <summary>
		/// Steps the session back along the given axis mapping and returns the resulting position.
		/// </summary>
		long RewindSession(IXAxisMappingInstance xAxisMappingInstance);

		/// <summary>
		/// Enables or disables auto fit laps for all sessions.
		/// </summary>
		/// <param name="autoFit">True if auto fit laps is to be enabled, false otherwise.</param>
		void SetAutoFitLaps(bool autoFit);

		/// <summary>
		/// Sets the auto fit flag for the specified composite session.
		/// </summary>
		/// <param name="compositeSessionKey">The composite session key.</param>
		/// <param name="autoFit">Flag indicating if auto-fit laps should be enabled.</param>
		void SetAutoFitLaps(CompositeSessionKey compositeSessionKey, bool autoFit);

		/// <summary>
		/// Sets the auto fit limit.
		/// </summary>
		/// <param name="autoFitLimit">The auto fit limit.</param>
		void SetAutoFitLimit(double autoFitLimit);

		/// <summary>
		/// Sets the auto fit limit.
		/// </summary>
		/// <param name="autoFitLimit">The auto fit limit.</param>
		void SetAutoFitLimit(CompositeSessionKey compositeSessionKey, double autoFitLimit);

		/// <summary>
		/// Sets the specified composite session enabled or disabled.
		/// </summary>
		/// <param name="compositeSessionKey">Composite session key.</param>
		/// <param name="enabled">The new enabled state.</param>
		void SetEnabled(CompositeSessionKey compositeSessionKey, bool enabled);

		/// <summary>
		/// Sets the time and generic offset to be applied to the composite.
		/// </summary>
		/// <param name="compositeSessionInstanceIdentifier">Composite session to be offset.</param>
		/// <param name="timeValue">Time offset.</param>
		/// <param name="genericValue">Generic unit offset.</param>
		void SetOffsets(CompositeSessionIdentifier compositeSessionInstanceIdentifier, long timeValue, double genericValue);

		/// <summary>
		/// Sets the composite session's compare mode.
		/// </summary>
		/// <param name="compositeSessionKey">The composite session key.</param>
		/// <param name="sessionCompareMode">The compare mode.</param>
		/// <param name="sessionKey">The session key.</param>
		/// <param name="lapId">The lap selected.</param>
		void SetSessionCompareMode(CompositeSessionKey compositeSessionKey, SessionCompareMode sessionCompareMode, SessionKey sessionKey, int lapId);

		/// <summary>
		/// Moves the pointer to the end of the session.
		/// </summary>
		void SkipToSessionEnd(IXAxisMappingInstance xAxisMappingInstance);

		/// <summary>
		/// Moves the pointer to the start of the session.
		/// </summary>
		void SkipToSessionStart(IXAxisMappingInstance xAxisMappingInstance);

		/// <summary>
		/// Replaces the container's parameter groups with the given ones.
		/// </summary>
		void UpdateParameterGroups(IEnumerable<IParameterGroup> newParameterGroups);
	}
}
