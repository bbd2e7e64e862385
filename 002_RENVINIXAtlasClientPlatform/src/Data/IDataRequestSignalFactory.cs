/*
 * Creates the request signals that SignalRequestsManager subscribes to: composite data, composite
 * sample, single data, single sample and statistics requests. The overloads differ in two ways:
 * whether the caller supplies the request id, and whether the span is a TimeRange or a start time
 * plus sample count. Composite signals address a parameter container under a
 * CompositeSessionContainerKey. Single-parameter signals take one IDisplayParameter.
 */
using RENVINIX.Atlas.Api.Core.Data;
using RENVINIX.Atlas.Client.Platform.Data.Signals;
using RENVINIX.Atlas.Client.Platform.Parameters;
using SELNEVO.Core;
using System;

namespace RENVINIX.Atlas.Client.Platform.Data
{
	public interface IDataRequestSignalFactory
	{
		#region Methods

		/// <summary>
		/// Without a requestId argument, choosing the request id is left to the implementation.
		/// </summary>
		CompositeDataRequestSignal CreateCompositeDataRequestSignal(Guid sourceId, CompositeSessionContainerKey compositeSessionContainerKey, IDisplayParameterContainer parameterContainer, TimeRange timeRange, int sampleCount, SampleMode sampleMode);

		CompositeDataRequestSignal CreateCompositeDataRequestSignal(Guid sourceId, Guid requestId, CompositeSessionContainerKey compositeSessionContainerKey, IDisplayParameterContainer parameterContainer, TimeRange timeRange, int sampleCount, SampleMode sampleMode);

		/// <summary>
		/// Sample requests take a SampleDirection rather than a SampleMode, and the TimeRange forms
		/// take no sample count.
		/// </summary>
		CompositeSampleRequestSignal CreateCompositeSampleRequestSignal(Guid sourceId, Guid requestId, CompositeSessionContainerKey compositeSessionContainerKey, IDisplayParameterContainer parameterContainer, TimeRange timeRange, SampleDirection sampleDirection);

		CompositeSampleRequestSignal CreateCompositeSampleRequestSignal(Guid sourceId, CompositeSessionContainerKey compositeSessionContainerKey, IDisplayParameterContainer parameterContainer, TimeRange timeRange, SampleDirection sampleDirection);

		/// <summary>
		/// Here the span is a start time plus a sample count instead of a TimeRange.
		/// </summary>
		CompositeSampleRequestSignal CreateCompositeSampleRequestSignal(Guid sourceId, CompositeSessionContainerKey compositeSessionContainerKey, IDisplayParameterContainer parameterContainer, long startTime, int sampleCount, SampleDirection sampleDirection);

		CompositeSampleRequestSignal CreateCompositeSampleRequestSignal(Guid sourceId, Guid requestId, CompositeSessionContainerKey compositeSessionContainerKey, IDisplayParameterContainer parameterContainer, long startTime, int sampleCount, SampleDirection sampleDirection);

		/// <summary>
		/// Single data requests take no session key, unlike every sample and composite overload.
		/// </summary>
		DataRequestSignal CreateDataRequestSignal(Guid sourceId, IDisplayParameter parameter, TimeRange timeRange, int sampleCount, SampleMode sampleMode);

		DataRequestSignal CreateDataRequestSignal(Guid sourceId, Guid requestId, IDisplayParameter parameter, TimeRange timeRange, int sampleCount, SampleMode sampleMode);

		/// <summary>
		/// StatisticLevel and StatisticOption are flags enums, so several levels or options can be
		/// combined in one statistics request.
		/// </summary>
		DataStatisticsRequestSignal CreateDataStatisticsRequestSignal(Guid sourceId, Guid requestId, CompositeSessionContainerKey compositeSessionContainerKey, IDisplayParameterContainer parameterContainer, TimeRange timeRange, ILap lap, StatisticLevel statisticLevel, StatisticOption statisticOption);

		/// <summary>
		/// The Next default is fixed at compile time whenever a caller invokes this through
		/// IDataRequestSignalFactory and omits the argument.
		/// </summary>
		SampleRequestSignal CreateSampleRequestSignal(Guid sourceId, CompositeSessionKey compositeSessionKey, IDisplayParameter parameter, TimeRange timeRange, SampleDirection sampleDirection = SampleDirection.Next);

		SampleRequestSignal CreateSampleRequestSignal(Guid sourceId, CompositeSessionKey compositeSessionKey, IDisplayParameter parameter, long startTime, int sampleCount, SampleDirection sampleDirection);

		SampleRequestSignal CreateSampleRequestSignal(Guid sourceId, Guid requestId, CompositeSessionKey compositeSessionKey, IDisplayParameter parameter, TimeRange timeRange, SampleDirection sampleDirection);

		SampleRequestSignal CreateSampleRequestSignal(Guid sourceId, Guid requestId, CompositeSessionKey compositeSessionKey, IDisplayParameter parameter, long startTime, int sampleCount, SampleDirection sampleDirection);

		#endregion Methods
	}
}
