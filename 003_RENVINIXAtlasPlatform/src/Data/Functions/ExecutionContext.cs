/*
 * Adapts a SqlRace function execution context for API function code. The input and output wrappers
 * are created once and re-pointed whenever a new domain context is assigned to Internal, so
 * callers can keep them across assignments. Function execution and constant lookup delegate to the
 * current context.
 */
using RENVINIX.Atlas.Api.Data.Functions;
using IExecutionContext_MESL = MESL.SqlRace.Domain.Functions.IExecutionContext;

namespace RENVINIX.Atlas.Platform.Data.Functions
{
  internal sealed class ExecutionContext : IExecutionContext, ISqlRaceWrapper<IExecutionContext_MESL>
  {
    private readonly FunctionInput input = new FunctionInput();
    private readonly FunctionOutput output = new FunctionOutput();
    private IExecutionContext_MESL sqlRaceExecutionContext;

    public IFunctionInput FunctionInput => input;
    
    public IFunctionOutput FunctionOutput => output;

    public IExecutionContext_MESL Internal {
      get => this.sqlRaceExecutionContext;
      set 
      {
        if (sqlRaceExecutionContext == value) return;
        sqlRaceExecutionContext = value;

        // A null context leaves the input and output wrappers bound to the previous context's
        // objects.
        if (sqlRaceExecutionContext == null)
        {
          return;
        }

        input.Internal = sqlRaceExecutionContext.FunctionInput;
        output.Internal = sqlRaceExecutionContext.FunctionOutput;
      }
    }

    public double ExecuteFunction(string functionName, long timestamp)
    {
      return Internal.ExecuteFunction(functionName, timestamp);
    }

    public double? GetConstant(string name)
    {
      // Returns null when no constant has this name; a found value is cast to double.
      return Internal.Constants.TryGetValue(name, out var value) ? (double)value : (double?)null;
    }
  }
}
