/*
 * Contract for one loaded session: its key and identifiers within a composite session and its
 * container, plus its parameters, laps, constants, errors, events and markers, each with a change
 * event. It also extends IClosedInterval, so a session can be treated as a closed time interval.
 * Consumers read the lists, call the sync and load methods, and listen to the events to learn when
 * data has changed.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using RENVINIX.Atlas.Api.Core;
using RENVINIX.Atlas.Api.Core.Sessions;
using RENVINIX.Atlas.Api.Data.Constants;
using RENVINIX.Atlas.Api.Data.Errors;
using RENVINIX.Atlas.Api.Data.Errors.Interfaces;
using RENVINIX.Atlas.Api.Data.Events;
using RENVINIX.Atlas.Api.Data.Events.Interfaces;
using RENVINIX.Atlas.Api.Data.Parameters;
using RENVINIX.Atlas.Api.Model;
using SELNEVO.Core;
using System;

namespace RENVINIX.Atlas.Api.Data.Sessions
{
	public interface ISessionController : IDisposable, IClosedInterval
	{
		event EventHandler EndTimeChanged;
		event EventHandler ErrorDefinitionsChanged;
		event EventHandler ErrorsSynchronized;
		/// <summary>
		/// Unlike most of these events, EventDataAdded carries the added event data item in its
		/// arguments.
		/// </summary>
		event EventHandler<ObjectEventArgs<IEventData>> EventDataAdded;
		event EventHandler EventDataChanged;
		event EventHandler EventDefinitionsChanged;
		event EventHandler EventsSynchronized;
		event EventHandler MarkerAdded;
		event EventHandler<NewDataArrivedEventArgs> NewDataArrived;
		event EventHandler<NewFastestLapEventArgs> NewFastestLap;
		event EventHandler<SessionNotAvailableEventArgs> NotAvailable;
		event EventHandler ParametersChanged;
		event EventHandler<SessionDetailChangedEventArgs> SessionDetailChanged;
		/// <summary>
		/// StateChanged carries no arguments, so listeners read State after it fires.
		/// </summary>
		event EventHandler StateChanged;
		/// <summary>
		/// These are two separate lists of associated session keys: all associates, and those that
		/// are loaded.
		/// </summary>
		IReadOnlyList<SessionKey> Associates { get; }
		IReadOnlyList<SessionKey> LoadedAssociates { get; }
		CompositeSessionContainerIdentifier CompositeSessionContainerInstanceIdentifier { get; }
		CompositeSessionIdentifier CompositeSessionInstanceIdentifier { get; }
		string ConnectionString { get; }
		IImmutableList<IConstant> Constants { get; }
		IReadOnlyList<IErrorDefinition> ErrorDefinitions { get; }
		IImmutableList<ErrorData> Errors { get; }
		bool ErrorsSynchronizing { get; }
		IReadOnlyList<IEventDefinition> EventDefinitions { get; }
		IReadOnlyList<IEventData> Events { get; }
		SessionIdentifier InstanceIdentifier { get; }
		SessionKey Key { get; }
		IReadOnlyList<ILap> Laps { get; }
		string Name { get; }
		IReadOnlyList<IParameterGroup> ParameterGroups { get; }
		IReadOnlyList<IParameter> Parameters { get; }
		SessionModel SessionModel { get; }
		ISessionSummary SessionSummary { get; }
		string SessionType { get; }
		SessionState State { get; }
		IImmutableList<IMarker> Markers { get; }
		/// <summary>
		/// Reads CAN frames on one bus, either across a start and end time or as samples from one
		/// start time in a SampleDirection.
		/// </summary>
		IReadOnlyList<ICanInstance> GetCanData(ushort busId, long startTime, long endTime);
		IReadOnlyList<ICanInstance> GetCanDataSamples(ushort busId, long startTime, SampleDirection direction);
		/// <summary>
		/// GetParameter takes a single identifier, while GetParametersForGroup returns a mutable
		/// IList of the parameters in one group.
		/// </summary>
		IParameter GetParameter(string parameterIdentifier);
		IList<IParameter> GetParametersForGroup(string groupIdentifier);
		void SyncData();
		void SyncEventsWithSession();
		void LoadRemainingParameters();
	}
}
