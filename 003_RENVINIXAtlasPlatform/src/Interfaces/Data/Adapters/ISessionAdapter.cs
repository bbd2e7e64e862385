using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Core.Sessions;
using RENVINIX.Atlas.Api.Data;
using RENVINIX.Atlas.Api.Data.Constants;
using RENVINIX.Atlas.Api.Data.Errors;
using RENVINIX.Atlas.Api.Data.Events.Interfaces;
using RENVINIX.Atlas.Api.Data.Parameters;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Platform.Data.Errors;
using SELNEVO.Core;
using MESL.SqlRace.Domain;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using ErrorData = RENVINIX.Atlas.Api.Data.Errors.ErrorData;
using ErrorDefinition = RENVINIX.Atlas.Platform.Data.Errors.ErrorDefinition;
using SessionDetailChangedEventArgs = RENVINIX.Atlas.Api.Data.Sessions.SessionDetailChangedEventArgs;

namespace RENVINIX.Atlas.Platform.Interfaces.Data.Adapters
{
    /// <summary>
    /// Adapter over the SqlRace Session.
    /// </summary>
    interface ISessionAdapter: IKeyedEntity<SessionKey>, ISessionStateProvider, IDisposable
    {
        #region Events

        /// <summary>
        /// Raised once the session's configuration has been processed.
        /// </summary>
        event EventHandler<IdentifierEventArgs<SessionIdentifier>> ConfigurationProcessed;
        /// <summary>
        /// The handler should expect an uncloned collection.
        /// </summary>
        event EventHandler<ObjectEventArgs<IEventAdapter>> EventDataAdded;
        /// <summary>
        /// Raised when the event definitions change; EventDefinitions holds the new ones.
        /// </summary>
        event EventHandler<IdentifierEventArgs<SessionIdentifier>> EventDefinitionsChanged;
        /// <summary>
        /// The handler should expect an uncloned collection.
        /// </summary>
        event EventHandler<ObjectEventArgs<IImmutableList<ErrorData>>> ErrorDataAdded;
        /// <summary>
        /// Error definitions from OCS2010.
        /// </summary>
        event EventHandler<IdentifierEventArgs<SessionIdentifier>> ErrorDefinitionsChanged;
        /// <summary>
        /// When there has been a change to one of the laps in this session.
        /// </summary>
        event EventHandler<ObjectEventArgs<ILapAdapter>> LapChanged;
        /// <summary>
        /// Carries no arguments, so handlers must reread Markers.
        /// </summary>
        event EventHandler MarkerAdded;
        /// <summary>
        /// Raised when this session records a new fastest lap.
        /// </summary>
        event EventHandler<NewFastestLapEventArgs> NewFastestLap;
        /// <summary>
        /// Raised when the parameter list changes; Parameters holds the new list.
        /// </summary>
        event EventHandler<IdentifierEventArgs<SessionIdentifier>> ParametersChanged;
        /// <summary>
        /// Raised if the base time of a session changes.
        /// </summary>
        event EventHandler<SessionDetailChangedEventArgs> SessionDetailChanged;

        #endregion

        #region Properties

        /// <summary>
        /// Associates holds every associate session, and LoadedAssociates only the ones loaded so
        /// far.
        /// </summary>
        IReadOnlyList<SessionKey> Associates { get; }
        IReadOnlyList<SessionKey> LoadedAssociates { get; }
        /// <summary>
        /// Database connection this session was loaded from.
        /// </summary>
        string ConnectionString { get; }
        /// <summary>
        /// Current conversion constants in a session.
        /// </summary>
        IImmutableList<IConstant> Constants { get; }

        // This is not an AtlasDictionary because the accessor needs a specific StringComparer.
        IReadOnlyDictionary<string, IConversionAdapter> Conversions { get; }
        /// <summary>
        /// Unlike Conversions, this one is mutable.
        /// </summary>
        IDictionary<string, IConversionAdapter> SessionDetailConversions { get; }
        /// <summary>
        /// Identifies all possible events in a session (from the EventDefinitions table).
        /// </summary>
        IReadOnlyList<IEventDefinition> EventDefinitions { get; }
        /// <summary>
        /// Identifies all possible events in a session.
        /// </summary>
        IImmutableList<ErrorDefinition> ErrorDefinitions { get; }
        /// <summary>
        /// Instance identifier of this session.
        /// </summary>
        SessionIdentifier InstanceIdentifier { get; }
        /// <summary>
        /// List of laps for this session.
        /// </summary>
        IReadOnlyList<ILapAdapter> Laps { get; }
        /// <summary>
        /// List of markers for this session.
        /// </summary>
        IImmutableList<IMarker> Markers { get; }
        /// <summary>
        /// Session name as found in session Details table.
        /// </summary>
        string Name { get; }
        /// <summary>
        /// Named collections of parameters.
        /// </summary>
        IReadOnlyList<IParameterGroup> ParameterGroups { get; }
        /// <summary>
        /// List of parameters in this session.
        /// </summary>
        IReadOnlyList<IParameterAdapter> Parameters { get; }
        /// <summary>
        /// Session type as found in the Session Type column of the session Details table.
        /// </summary>
        string SessionType { get; }
        /// <summary>
        /// Session start timestamp.
        /// </summary>
        long StartTime { get; }

        /// <summary>
        /// Date and time the session started, next to the StartTime timestamp.
        /// </summary>
        DateTime SessionEpoch { get; }
        /// <summary>
        /// A string identifier, kept apart from InstanceIdentifier.
        /// </summary>
        string Identifier { get; }
        /// <summary>
        /// Temporary channels added to this session.
        /// </summary>
        ITransientChannelsAdapter TransientChannels { get; }

        #endregion

        /// <summary>
        /// Adds this session's client session into the given SqlRace composite session.
        /// </summary>
        void AddClientSessionToCompositeSession(CompositeSession compositeSession);
        void AddOrUpdateMarker(IMarker marker);
        void RemoveMarker(IMarker marker);
        IReadOnlyList<ICanInstance> GetCanData(ushort busId, long startTime, long endTime);
        /// <summary>
        /// Reads CAN samples from startTime in the given direction instead of over a time range.
        /// </summary>
        IReadOnlyList<ICanInstance> GetCanDataSamples(ushort busId, long startTime, SampleDirection direction);
        IReadOnlyList<IEventAdapter> GetEventData(long startTime, long endTime);
        IImmutableList<ErrorData> GetErrorData(long startTime, long endTime);
        /// <summary>
        /// Whether this adapter wraps the given SqlRace session.
        /// </summary>
        bool IsAdapterFor(SessionBase otherSession);
        /// <summary>
        /// Loads the parameters that were left out of the first load.
        /// </summary>
        void LoadRemainingParameters();
        void RecalculateParameters();
        event EventHandler<NewDataArrivedEventArgs> NewDataArrived;
        /// <summary>
        /// Closes the client session linked to this adapter, as added by AddLinkedClientSession.
        /// </summary>
        void CloseLinkedClientSession();
        void AddLinkedClientSession(IClientSession clientSession);
        /// <summary>
        /// Looks up a parameter adapter by its identifier.
        /// </summary>
        IParameterAdapter GetParameterAdapter(string parameterIdentifier);
    }
}
