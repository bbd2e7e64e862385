/*
 * Assembly-only extension exposing the underlying API request behind an IRequest.
 */
using RENVINIX.Atlas.Api.Data.Request;

namespace RENVINIX.Atlas.Client.Platform.Data
{
	internal interface IRequestInternal : IRequest
	{
		IBaseRequest RequestInternal { get; }
	}
}
