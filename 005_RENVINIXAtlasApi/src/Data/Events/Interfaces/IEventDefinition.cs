/*
 * Describes an event type by its int id, description, group, priority and the names of its
 * conversion functions.
 */
using System.Collections.Generic;

namespace RENVINIX.Atlas.Api.Data.Events.Interfaces
{
    public interface IEventDefinition
    {
        IList<string> ConversionFunctionNames { get; }
        string Description { get; }
        int EventDefinitionId { get; }
        string GroupName { get; }
        EventPriority Priority { get; }
    }
}
