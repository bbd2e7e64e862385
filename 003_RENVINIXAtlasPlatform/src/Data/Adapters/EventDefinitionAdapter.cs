/*
 * Snapshots an event definition's description, group, id, conversion function names and priority
 * at construction, exposing them through IEventDefinition with private setters.
 * ConversionFunctionNames holds the same list reference the definition returned, not a copy.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using RENVINIX.Atlas.Api.Data.Events;
using RENVINIX.Atlas.Api.Data.Events.Interfaces;
using RENVINIX.Atlas.Platform.Extensions;
using SqlRaceEventDefinition = MESL.SqlRace.Domain.EventDefinition;

namespace RENVINIX.Atlas.Platform.Data.Adapters
{
    [ExcludeFromCodeCoverage]
    internal sealed class EventDefinitionAdapter :
        IEventDefinition
    {
        private readonly SqlRaceEventDefinition eventDefinition;

        public EventDefinitionAdapter(SqlRaceEventDefinition eventDefinition)
        {
            this.eventDefinition = eventDefinition;
            this.SyncWithEventDefinition();
        }

        public IList<string> ConversionFunctionNames { get; private set; }

        public string Description { get; private set; }

        public int EventDefinitionId { get; private set; }

        public string GroupName { get; private set; }

        public EventPriority Priority { get; private set; }

        private void SyncWithEventDefinition()
        {
            this.ConversionFunctionNames = this.eventDefinition.ConversionFunctionNames;
            this.Description = this.eventDefinition.Description;
            this.GroupName = this.eventDefinition.GroupName;
            this.EventDefinitionId = this.eventDefinition.EventDefinitionId;
            // The domain priority is translated to the API's EventPriority type through the
            // ConvertToEventPriority extension.
            this.Priority = this.eventDefinition.Priority.ConvertToEventPriority();
        }
    }
}
