/*
 * Lists four justification choices; their implicit values run from zero (Left) to three (Period).
 */
namespace RENVINIX.Atlas.Api.Data.Parameters
{
	public enum ParameterJustification
	{
		Left,
		Right,
		Center,
		Period
	}
}
