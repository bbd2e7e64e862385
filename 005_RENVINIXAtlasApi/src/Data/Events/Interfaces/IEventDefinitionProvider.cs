/*
 * Exposes all event definitions keyed by int, the same type as IEventDefinition.EventDefinitionId,
 * and notifies changes through EventDefinitionsChanged.
 */
using SELNEVO.Core;
using System;
using System.Collections.Generic;

namespace RENVINIX.Atlas.Api.Data.Events.Interfaces
{
    public interface IEventDefinitionProvider : IDefinitionProvider
    {
        event EventHandler EventDefinitionsChanged;

        IReadOnlyDictionary<int, IEventDefinition> GetAllEventDefinitions();
    }
}
