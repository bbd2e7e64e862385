/*
 * Exposes a SqlRace calculation mode and frequency pair through the Atlas API interface, holding
 * nothing beyond the wrapped domain object. It can wrap an existing domain object, where null is
 * replaced by a freshly constructed default one, or it can build a new one from an API mode and
 * frequency. The mode is translated with ToDto on every read and every write.
 */
using RENVINIX.Atlas.Api.Data.Functions;
using CalculationModeInfoDefinition_MESL = MESL.SqlRace.Domain.Functions.CalculationModeInfoDefinition;

namespace RENVINIX.Atlas.Platform.Data.Functions
{
  internal sealed class CalculationModeInfoDefinition : ICalculationModeInfoDefinition,
                                                        ISqlRaceWrapper<CalculationModeInfoDefinition_MESL>
  {
    public CalculationModeInfoDefinition(CalculationModeInfoDefinition_MESL sqlRaceCalculationModeInfoDefinition)
    {
      Internal = sqlRaceCalculationModeInfoDefinition ?? new CalculationModeInfoDefinition_MESL();
    }

    public CalculationModeInfoDefinition(CalculationMode calculationMode, double frequency)
    {
      Internal = new CalculationModeInfoDefinition_MESL { Mode = calculationMode.ToDto(), Frequency = frequency };
    }

    public double Frequency {
      get => Internal.Frequency;
      set => Internal.Frequency = value;
    }

    public CalculationModeInfoDefinition_MESL Internal { get; }

    public CalculationMode Mode {
      get => Internal.Mode.ToDto();
      set => Internal.Mode = value.ToDto();
    }
  }
}
