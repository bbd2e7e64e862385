/*
 * Client view of a single-parameter request, identified by its request id.
 */
using RENVINIX.Atlas.Client.Platform.Parameters;
using System;

namespace RENVINIX.Atlas.Client.Platform.Data
{
	public interface IRequest
	{
		IDisplayParameter Parameter { get; }
		Guid RequestId { get; }
	}
}
