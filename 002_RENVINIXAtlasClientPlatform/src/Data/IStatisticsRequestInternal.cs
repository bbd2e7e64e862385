/*
 * Statistics request whose underlying API request is reachable only inside this assembly.
 */
using RENVINIX.Atlas.Api.Data.Request;

namespace RENVINIX.Atlas.Client.Platform.Data
{
	internal interface IStatisticsRequestInternal : IRequest
	{
		IDataStatisticsRequest RequestInternal { get; }
	}
}
