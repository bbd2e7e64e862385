/*
 * Wraps the SqlRace execute-on-every-data-request strategy so it can be passed wherever a function
 * execution strategy definition is expected. The parameterless constructor creates a new domain
 * strategy, and the other constructor adopts an existing one. Only the strategy's id is exposed.
 */
using RENVINIX.Atlas.Api.Data.Functions;
using System;
using ExecuteOnEveryDataRequestDefinition_MESL = MESL.SqlRace.Domain.Functions.ExecuteOnEveryDataRequestDefinition;

namespace RENVINIX.Atlas.Platform.Data.Functions
{
  internal sealed class ExecuteOnEveryDataRequestDefinition : IFunctionExecutionStrategyDefinition,
                                                              ISqlRaceWrapper<ExecuteOnEveryDataRequestDefinition_MESL>
  {
    public ExecuteOnEveryDataRequestDefinition()
    {
      Internal = new ExecuteOnEveryDataRequestDefinition_MESL();
    }

    public ExecuteOnEveryDataRequestDefinition(ExecuteOnEveryDataRequestDefinition_MESL sqlRaceExecuteOnEveryDataRequestDefinition)
    {
      Internal = sqlRaceExecuteOnEveryDataRequestDefinition;
    }

    public Guid ExecutionStrategyId => Internal.ExecutionStrategyId;

    public ExecuteOnEveryDataRequestDefinition_MESL Internal { get; }
  }
}
