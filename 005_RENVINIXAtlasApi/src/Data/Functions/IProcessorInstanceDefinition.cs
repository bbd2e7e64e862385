/*
 * Names a processor by Guid and holds a mutable List of input parameter identifiers.
 */
using System;
using System.Collections.Generic;

namespace RENVINIX.Atlas.Api.Data.Functions
{
    public interface IProcessorInstanceDefinition
    {
        List<string> InputParameterIdentifiers { get; }
        Guid ProcessorUniqueIdentifier { get; }
    }
}
