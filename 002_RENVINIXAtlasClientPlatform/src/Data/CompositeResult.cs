/*
 * Holds the results of one composite request, keyed by composite session, together with the
 * request that produced them. Both are set once in the constructor and are never reassigned.
 */
using System.Collections.Generic;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Client.Platform.Data
{
	internal sealed class CompositeResult : ICompositeResult
	{
		#region Constructors

		internal CompositeResult(IDictionary<CompositeSessionKey, IResult> results, ICompositeRequest request)
		{
			this.Results = results;
			this.Request = request;
		}
		#endregion

		#region ICompositeResult Members

		public ICompositeRequest Request { get; }

		public IDictionary<CompositeSessionKey, IResult> Results { get;  }

		#endregion
	}
}
