using RENVINIX.Atlas.Api.Data.Functions;
using DotNetFunctionImplementationDefinition_MESL = MESL.SqlRace.Domain.Functions.DotNet.DotNetFunctionImplementationDefinition;

namespace RENVINIX.Atlas.Platform.Data.Functions
{
  internal sealed class DotNetFunctionImplementationDefinition : IDotNetFunctionImplementationDefinition,
                                                                 ISqlRaceWrapper<DotNetFunctionImplementationDefinition_MESL>
  {
    /// <summary>
    /// One function adapter lives for the whole lifetime of this wrapper and is attached to the
    /// library definition once, at construction.
    /// </summary>
    private readonly SqlRaceDotNetFunction sqlRaceDotNetFunction = new SqlRaceDotNetFunction();

    public DotNetFunctionImplementationDefinition(DotNetFunctionImplementationDefinition_MESL sqlRaceDotNetFunctionImplementationDefinition)
    {
      Internal = sqlRaceDotNetFunctionImplementationDefinition;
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
