/*
 * Adapts a SqlRace C# function implementation definition to the Atlas API interface and keeps no
 * state of its own. Reads and writes of the function code go straight to the wrapped domain
 * object. The implementation id is exposed read-only from that same object.
 */
using RENVINIX.Atlas.Api.Data.Functions;
using ICSharpFunctionImplementationDefinition_MESL = MESL.SqlRace.Domain.Functions.CSharp.ICSharpFunctionImplementationDefinition;

namespace RENVINIX.Atlas.Platform.Data.Functions
{
  internal sealed class CSharpFunctionImplementationDefinition :
    ICSharpFunctionImplementationDefinition, ISqlRaceWrapper<ICSharpFunctionImplementationDefinition_MESL>
  {
    public CSharpFunctionImplementationDefinition(ICSharpFunctionImplementationDefinition_MESL sqlRaceCSharpFunctionImplementationDefinition)
    {
      this.Internal = sqlRaceCSharpFunctionImplementationDefinition;
    }

    public string FunctionCode {
      get => this.Internal.FunctionCode;
      set => this.Internal.FunctionCode = value;
    }

    public System.Guid ImplementationId => this.Internal.ImplementationId;

    public ICSharpFunctionImplementationDefinition_MESL Internal { get; }
  }
}
