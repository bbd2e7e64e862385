/*
 * Assembly-only extension exposing the underlying API request behind a composite request.
 */
using RENVINIX.Atlas.Api.Data.Request;

namespace RENVINIX.Atlas.Client.Platform.Data
{
	internal interface ICompositeRequestInternal : ICompositeRequest
	{
		IBaseRequest RequestInternal { get; }
	}
}
