/*
 * Single-parameter result: the returned values together with the request that produced them.
 */
using SELNEVO.Core;

namespace RENVINIX.Atlas.Client.Platform.Data
{
	public interface IResult
	{
		#region Properties

		ParameterValues ParameterValues { get; }
		IRequest Request { get; }

		#endregion Properties
	}
}
