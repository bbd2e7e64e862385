/*
 * Pairs the values returned for a single request with that request. Both are fixed at
 * construction.
 */
using SELNEVO.Core;

namespace RENVINIX.Atlas.Client.Platform.Data
{
	internal sealed class Result : IResult
	{
		public Result(ParameterValues parameterValues, IRequest request)
		{
			this.ParameterValues = parameterValues;
			this.Request = request;
		}

		#region IResult Members

		public ParameterValues ParameterValues { get;  }

		public IRequest Request { get;  }
		#endregion
	}
}
