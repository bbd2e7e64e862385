/*
 * Declares the operations on a keyed, disposable container of composite session adapters. Callers
 * create and remove composite sessions, promote a session to primary, and set auto-fit, enabled,
 * offset and compare-mode values, most of them by composite session key. Auto-fit can also be set
 * through overloads that take no key.
 */
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Core.Sessions;
using RENVINIX.Atlas.Api.Data.ParameterDataAccess;
using RENVINIX.Atlas.Api.Data.Sessions;
using SELNEVO.Core;
using System;
using System.Collections.Generic;

namespace RENVINIX.Atlas.Platform.Interfaces.Data.Adapters
{
    /// <summary>
    /// Adapter over corresponding SqlRace CompositeSessionContainer.
    /// </summary>
    interface ICompositeSessionContainerAdapter: IKeyedEntity<CompositeSessionContainerKey>, IDisposable
    {
        event EventHandler<SessionCompareModeArgs> SessionCompareModeChanged;

        IReadOnlyCollection<ICompositeSessionAdapter> CompositeSessionAdapters { get; }
        CompositeSessionContainerIdentifier InstanceIdentifier { get; }

        ICompositeSessionAdapter CreateCompositeSessionAdapter(CompositeSessionMode compositeSessionMode);
        /// <summary>
        /// Takes both a dictionary from composite session key to parameter identifier and a single
        /// identifier list string to build a container-level parameter data access adapter.
        /// </summary>
        ICompositeContainerPdaAdapter CreateParameterDataAccess(IDictionary<CompositeSessionKey, string> parameterIdentifiers, string parameterIdentifierList);
        void PromoteSessionToPrimary(CompositeSessionKey compositeSessionKey);
        void RemoveCompositeSession(CompositeSessionKey compositeSessionKey);
        void SetAutoFitLaps(bool autoFit);
        void SetAutoFitLaps(CompositeSessionKey compositeSessionKey, bool autoFit);
        void SetAutoFitLimit(double autoFitLimit);
        void SetAutoFitLimit(CompositeSessionKey compositeSessionKey, double autoFitLimit);
        void SetEnabled(CompositeSessionKey compositeSessionKey, bool enabled);
        /// <summary>
        /// Offset can be given as a long or a double, matching the two SetOffsetValue overloads on
        /// the composite session adapter.
        /// </summary>
        void SetOffsetValue(CompositeSessionKey compositeSessionKey, long value);
        void SetOffsetValue(CompositeSessionKey compositeSessionKey, double value);
        /// <summary>
        /// The lap id is optional and defaults to null when the compare mode needs no lap.
        /// </summary>
        void SetSessionCompareMode(CompositeSessionKey compositeSessionKey, SessionCompareMode sessionCompareMode, SessionKey sessionKey, int? lapId = null);
    }
}
