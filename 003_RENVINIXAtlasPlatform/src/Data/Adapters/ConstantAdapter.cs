/*
 * Presents a domain-library constant as an IConstant. Name and Value are read from the wrapped
 * constant on each access rather than copied.
 */
using RENVINIX.Atlas.Api.Data.Constants;
using SqlRaceConstant = MESL.SqlRace.Domain.Constant;

namespace RENVINIX.Atlas.Platform.Data.Adapters
{
    internal class ConstantAdapter : IConstant
    {
        private readonly SqlRaceConstant constant;

        public ConstantAdapter(SqlRaceConstant constant)
        {
            this.constant = constant;
        }

        public string Name => this.constant.Name;

        public object Value => this.constant.Value;
    }
}
