/*
 * Composite result: the originating request plus one result per composite session key.
 */
using SELNEVO.Core;
using System.Collections.Generic;

namespace RENVINIX.Atlas.Client.Platform.Data
{
	public interface ICompositeResult
	{
		ICompositeRequest Request { get; }
		IDictionary<CompositeSessionKey, IResult> Results { get; }
	}
}
