/*
 * Base for the C#, DotNet and Fdl implementation definitions, identified by an ImplementationId
 * Guid.
 */
using System;

namespace RENVINIX.Atlas.Api.Data.Functions
{
    public interface IFunctionImplementationDefinition
    {
        Guid ImplementationId { get; }
    }
}
