/*
 * Identifies an execution strategy only by its ExecutionStrategyId Guid.
 */
using System;

namespace RENVINIX.Atlas.Api.Data.Functions
{
    public interface IFunctionExecutionStrategyDefinition
    {
        Guid ExecutionStrategyId { get; }
    }
}
