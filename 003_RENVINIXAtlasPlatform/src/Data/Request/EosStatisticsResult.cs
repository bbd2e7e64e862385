using RENVINIX.Atlas.Api.Data;
using RENVINIX.Atlas.Api.Data.Parameters;
using RENVINIX.Atlas.Api.Data.Request;

namespace RENVINIX.Atlas.Platform.Data.Request
{
    /// <summary>
    /// A single EOS statistics result combining the parameter, the lap and the EOS value.
    /// </summary>
    internal class EosStatisticsResult : IEosStatisticsResult
    {
        /// <summary>
        /// Each instance pairs one parameter with one lap and its EOS value. All three are
        /// read-only after construction, so a new pairing needs a new result.
        /// </summary>
        public EosStatisticsResult(ILap lap, IParameterController parameterController, double eosValue)
        {
            Lap = lap;
            ParameterController = parameterController;
            EosValue = eosValue;
        }

        public IParameterController ParameterController { get; }
        public ILap Lap { get; }

        public double EosValue { get; }
    }
}
