/*
 * Wraps the SqlRace execute-on-session-end strategy as an Atlas function execution strategy
 * definition. The parameterless constructor creates a new domain strategy, and the other
 * constructor adopts an existing one. The strategy id, read from the wrapped object, is the one
 * value surfaced.
 */
using RENVINIX.Atlas.Api.Data.Functions;
using ExecuteOnSessionEndDefinition_MESL = MESL.SqlRace.Domain.Functions.ExecuteOnSessionEndDefinition;
namespace RENVINIX.Atlas.Platform.Data.Functions
{
  internal sealed class ExecuteOnSessionEndDefinition : IFunctionExecutionStrategyDefinition,
                                                        ISqlRaceWrapper<ExecuteOnSessionEndDefinition_MESL>
  {
    public ExecuteOnSessionEndDefinition()
    {
      Internal = new ExecuteOnSessionEndDefinition_MESL();
    }

    public ExecuteOnSessionEndDefinition(ExecuteOnSessionEndDefinition_MESL sqlRaceExecuteOnSessionEndDefinition)
    {
      Internal = sqlRaceExecuteOnSessionEndDefinition;
    }

    /// <summary>
    /// The unique ID associated with the ExecuteOnSessionEnd execution strategy
    /// </summary>
    public System.Guid ExecutionStrategyId => this.Internal.ExecutionStrategyId;

    public ExecuteOnSessionEndDefinition_MESL Internal { get; }
  }
}
