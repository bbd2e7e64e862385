/*
 * Immutable pair of a lap and its EosValue, both set once at construction.
 */
using RENVINIX.Atlas.Api.Data;

namespace RENVINIX.Atlas.Platform.Data;

public class EosStatistic : IEosStatistic
{

	public EosStatistic(ILap lap, double eosValue)
	{
		Lap = lap;
		EosValue = eosValue;
	}

	public ILap Lap { get; }

	public double EosValue { get; }
}
