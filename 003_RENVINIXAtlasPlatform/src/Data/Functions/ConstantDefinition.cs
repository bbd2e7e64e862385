/*
 * Presents a SqlRace function constant as a read-only Atlas API constant with a name, constant
 * type, value string and value type. It either wraps an existing domain constant or creates a new
 * one, and the two enum properties are converted with ToDto on each read.
 */
using RENVINIX.Atlas.Api.Data.Functions;
using ConstantDefinition_MESL = MESL.SqlRace.Domain.Functions.ConstantDefinition;
using IConstantDefinition_MESL = MESL.SqlRace.Domain.Functions.IConstantDefinition;

namespace RENVINIX.Atlas.Platform.Data.Functions
{
  internal sealed class ConstantDefinition : IConstantDefinition, ISqlRaceWrapper<IConstantDefinition_MESL>
  {
    public ConstantDefinition(IConstantDefinition_MESL sqlRaceConstantDefinition)
    {
      Internal = sqlRaceConstantDefinition;
    }

    public ConstantDefinition(string name, Api.Data.Functions.ConstantType type, string value, ConstantValueType valueType)
    {
      // Arguments reach the domain constructor in the order name, value, type, value type, which
      // differs from this constructor's parameter order.
      Internal = new ConstantDefinition_MESL(name, value, type.ToDto(), valueType.ToDto());
    }

    public IConstantDefinition_MESL Internal { get; }

    public string Name => this.Internal.Name;

    public Api.Data.Functions.ConstantType Type => this.Internal.Type.ToDto();

    public string Value => this.Internal.Value;

    public ConstantValueType ValueType => this.Internal.ValueType.ToDto();
  }
}
