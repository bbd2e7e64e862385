using RENVINIX.Atlas.Api.Data.Functions;
using DotNetFunctionImplementationDefinition_MESL = MESL.SqlRace.Domain.Functions.DotNet.DotNetFunctionImplementationDefinition;

namespace RENVINIX.Atlas.Platform.Data.Functions
{
  internal sealed class DotNetFunctionImplementationDefinition : IDotNetFunctionImplementationDefinition,
                                                                 ISqlRaceWrapper<DotNetFunctionImplementationDefinition_MESL>
  {
    /// <summary>
    /// One function adapter lives with the library definition: a new wrapper takes the adapter the
    /// definition already holds, so re-wrapping keeps the function it points to.
    /// </summary>
    private readonly SqlRaceDotNetFunction sqlRaceDotNetFunction;

    public DotNetFunctionImplementationDefinition(DotNetFunctionImplementationDefinition_MESL sqlRaceDotNetFunctionImplementationDefinition)
    {
      Internal = sqlRaceDotNetFunctionImplementationDefinition;
      this.sqlRaceDotNetFunction = this.Internal.Function as SqlRaceDotNetFunction ?? new SqlRaceDotNetFunction();
      this.Internal.Function = this.sqlRaceDotNetFunction;
    }

    public IDotNetFunction Function {
      get => this.sqlRaceDotNetFunction.Internal;
      set {
        // Replaces only what the adapter points to; the library definition keeps the same adapter
        // object.
        if (sqlRaceDotNetFunction.Internal == value) return;
        sqlRaceDotNetFunction.Internal = value;
      }
    }

    public System.Guid ImplementationId => Internal.ImplementationId;

    public DotNetFunctionImplementationDefinition_MESL Internal { get; }
  }
}
