/*
 * Client view of a request over a parameter container, identified by request id.
 */
using RENVINIX.Atlas.Client.Platform.Parameters;
using System;

namespace RENVINIX.Atlas.Client.Platform.Data
{
	public interface ICompositeRequest
	{
		IDisplayParameterContainer ParameterContainer { get; }
		Guid RequestId { get; }
	}
}
