/*
 * Builds request signals for data, sample and statistics queries. Each method turns client-side
 * display parameters and time ranges into an API request through the injected requests factory,
 * then wraps that request with its parameter or container in a Request, CompositeRequest or
 * StatisticsRequest carried by a signal. Overloads without a request id generate a new Guid and
 * delegate to the overload that takes one, so a caller that supplies its own id can correlate a
 * later result with its request.
 */
using System;
using RENVINIX.Atlas.Api.Core.Data;
using RENVINIX.Atlas.Api.Data;
using RENVINIX.Atlas.Api.Data.Factories;
using RENVINIX.Atlas.Api.Data.Parameters;
using RENVINIX.Atlas.Api.Data.Request;
using RENVINIX.Atlas.Client.Platform.Data.Signals;
using RENVINIX.Atlas.Client.Platform.Parameters;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Client.Platform.Data
{
	internal sealed class DataRequestSignalFactory : IDataRequestSignalFactory
	{
		/// <summary>
		/// Builds every API-level request here; this class only prepares the arguments and wraps
		/// the result.
		/// </summary>
		private readonly IRequestsFactory requestsFactory;

		public DataRequestSignalFactory(IRequestsFactory requestsFactory)
		{
			this.requestsFactory = requestsFactory;
		}

		public CompositeDataRequestSignal CreateCompositeDataRequestSignal(Guid ownerId,
			CompositeSessionContainerKey compositeSessionContainerKey, IDisplayParameterContainer parameterContainer,
			TimeRange timeRange, int sampleCount, SampleMode sampleMode)
		{
			// A fresh id per call means two calls with identical arguments still produce distinct,
			// separately trackable requests.
			var dataRequestId = Guid.NewGuid();
			return CreateCompositeDataRequestSignal(ownerId, dataRequestId, compositeSessionContainerKey,
					parameterContainer, timeRange, sampleCount, sampleMode);
		}

		public CompositeDataRequestSignal CreateCompositeDataRequestSignal(Guid ownerId, Guid requestId,
			CompositeSessionContainerKey compositeSessionContainerKey, IDisplayParameterContainer parameterContainer,
			TimeRange timeRange, int sampleCount, SampleMode sampleMode)
		{
			// The caller must pass a DisplayParameterContainer, because the API request needs its
			// parameter set controller. Any other implementation makes this explicit cast throw
			// InvalidCastException, and a null container throws when ParameterSetController is
			// read.
			IParameterSetController parameterSetController =
				((DisplayParameterContainer) parameterContainer).ParameterSetController;

			// The time range and sample count become one DataRange; for example, Start 1000, End
			// 2000 and 500 samples give DataRange(1000, 2000, 500). The client sample mode is
			// mapped to its API value by ToApi.
			Api.Data.Request.IRequest request = this.requestsFactory.CreateCompositeDataRequest(requestId, compositeSessionContainerKey,
				parameterSetController, new DataRange(timeRange.Start, timeRange.End, sampleCount),
				sampleMode.ToApi());
			// The container is kept beside the API request, so whoever handles the signal can get
			// back to the client-side parameters.
			return new CompositeDataRequestSignal(ownerId, new CompositeRequest(request, parameterContainer));
		}

		public CompositeSampleRequestSignal CreateCompositeSampleRequestSignal(Guid sourceId, Guid requestId,
			CompositeSessionContainerKey compositeSessionContainerKey, IDisplayParameterContainer parameterContainer,
			TimeRange timeRange, SampleDirection sampleDirection)
		{
			IParameterSetController parameterSetController =
				((DisplayParameterContainer) parameterContainer).ParameterSetController;

			// No sample count is passed here: the range and the direction alone describe the
			// sample request.
			IBaseRequest request =
				this.requestsFactory.CreateCompositeSampleRequest(requestId, compositeSessionContainerKey,
					parameterSetController, new DataRange(timeRange.Start, timeRange.End), sampleDirection.ToApi());
			return new CompositeSampleRequestSignal(sourceId, new CompositeRequest(request, parameterContainer));
		}

		public CompositeSampleRequestSignal CreateCompositeSampleRequestSignal(Guid sourceId,
			CompositeSessionContainerKey compositeSessionContainerKey, IDisplayParameterContainer parameterContainer,
			TimeRange timeRange, SampleDirection sampleDirection)
		{
			var dataRequestId = Guid.NewGuid();
			return CreateCompositeSampleRequestSignal(sourceId, dataRequestId, compositeSessionContainerKey,
					parameterContainer, timeRange, sampleDirection);
		}

		/// <summary>
		/// Anchors the request at a single point in time with a sample count, rather than spanning
		/// a time range.
		/// </summary>
		public CompositeSampleRequestSignal CreateCompositeSampleRequestSignal(Guid sourceId, Guid requestId,
			CompositeSessionContainerKey compositeSessionContainerKey, IDisplayParameterContainer parameterContainer,
			long startTime, int sampleCount, SampleDirection sampleDirection)
		{
			IParameterSetController parameterSetController =
				((DisplayParameterContainer) parameterContainer).ParameterSetController;

			// The range runs from startTime to startTime itself; for example, a start of 5000
			// gives DataRange(5000, 5000). The single-parameter overload below gives (5000, 5001)
			// for the same start, so account for the difference before changing either one.
			IBaseRequest request =
				this.requestsFactory.CreateCompositeSampleRequest(requestId, compositeSessionContainerKey,
					parameterSetController, new DataRange(startTime, startTime), sampleCount, sampleDirection.ToApi());
			return new CompositeSampleRequestSignal(sourceId, new CompositeRequest(request, parameterContainer));
		}

		public CompositeSampleRequestSignal CreateCompositeSampleRequestSignal(Guid sourceId,
			CompositeSessionContainerKey compositeSessionContainerKey, IDisplayParameterContainer parameterContainer,
			long startTime, int sampleCount, SampleDirection sampleDirection)
		{
			var dataRequestId = Guid.NewGuid();
			return CreateCompositeSampleRequestSignal(sourceId, dataRequestId, compositeSessionContainerKey,
					parameterContainer, startTime, sampleCount, sampleDirection);
		}

		public DataRequestSignal CreateDataRequestSignal(Guid sourceId, IDisplayParameter parameter, TimeRange timeRange,
			int sampleCount, SampleMode sampleMode)
		{
			var dataRequestId = Guid.NewGuid();
			return CreateDataRequestSignal(sourceId, dataRequestId, parameter, timeRange,
				sampleCount, sampleMode);
		}

		/// <summary>
		/// Single-parameter counterpart of the composite data request. No session key is passed,
		/// only the parameter's controller, and the result is wrapped in a Request rather than a
		/// CompositeRequest.
		/// </summary>
		public DataRequestSignal CreateDataRequestSignal(Guid sourceId, Guid requestId, IDisplayParameter parameter,
			TimeRange timeRange, int sampleCount, SampleMode sampleMode)
		{
			// The parameter must be a DisplayParameter, because its ParameterController is what
			// the API request is built from. Any other implementation throws InvalidCastException.
			IParameterController parameterController = ((DisplayParameter) parameter).ParameterController;
			Api.Data.Request.IRequest request = this.requestsFactory.CreateDataRequest(requestId, parameterController,
				new DataRange(timeRange.Start, timeRange.End, sampleCount),
				sampleMode.ToApi());
			return new DataRequestSignal(sourceId, new Request(request, parameter));
		}

		public DataStatisticsRequestSignal CreateDataStatisticsRequestSignal(Guid sourceId, Guid requestId,
			CompositeSessionContainerKey compositeSessionContainerKey, IDisplayParameterContainer parameterContainer,
			TimeRange timeRange, ILap lap, StatisticLevel statisticLevel, StatisticOption statisticOption)
		{
			IParameterSetController parameterSetController =
				((DisplayParameterContainer) parameterContainer).ParameterSetController;

			// The client lap is unwrapped to its API object through LapWrapper.FromWrapper. The
			// statistic level and option are mapped to their API enums the same way as sample
			// modes.
			IDataStatisticsRequest request = this.requestsFactory.CreateDataStatisticsRequest(requestId,
				compositeSessionContainerKey, parameterSetController, new DataRange(timeRange.Start, timeRange.End),
				LapWrapper.FromWrapper(lap), statisticLevel.ToApi(), statisticOption.ToApi());
			// StatisticsRequest keeps the container with the API statistics request, mirroring
			// what CompositeRequest does for data requests.
			return new DataStatisticsRequestSignal(sourceId, new StatisticsRequest(request, parameterContainer));
		}

		public SampleRequestSignal CreateSampleRequestSignal(Guid sourceId, Guid requestId,
			CompositeSessionKey compositeSessionKey, IDisplayParameter parameter, TimeRange timeRange,
			SampleDirection sampleDirection)
		{
			IParameterController parameterController = ((DisplayParameter) parameter).ParameterController;
			IBaseRequest request = this.requestsFactory.CreateSampleRequest(requestId, compositeSessionKey,
				parameterController, new DataRange(timeRange.Start, timeRange.End), sampleDirection.ToApi());
			return new SampleRequestSignal(sourceId, new Request(request, parameter));
		}

		public SampleRequestSignal CreateSampleRequestSignal(Guid sourceId, Guid requestId,
			CompositeSessionKey compositeSessionKey, IDisplayParameter parameter, long startTime, int sampleCount,
			SampleDirection sampleDirection)
		{
			IParameterController parameterController = ((DisplayParameter) parameter).ParameterController;
			// startTime + 1 gives a one-tick range; for example, 5000 becomes DataRange(5000,
			// 5001). The sample count and direction are passed alongside it.
			IBaseRequest request = this.requestsFactory.CreateSampleRequest(requestId, compositeSessionKey,
				parameterController, new DataRange(startTime, startTime + 1), sampleCount,
				sampleDirection.ToApi());
			return new SampleRequestSignal(sourceId, new Request(request, parameter));
		}

		public SampleRequestSignal CreateSampleRequestSignal(Guid sourceId, CompositeSessionKey compositeSessionKey,
			IDisplayParameter parameter, TimeRange dataRange, SampleDirection sampleDirection)
		{
			// Generates the id, then takes the same path as the explicit-id overload that uses a
			// time range.
			var dataRequestId = Guid.NewGuid();
			return CreateSampleRequestSignal(sourceId, dataRequestId, compositeSessionKey, parameter, dataRange, sampleDirection);
		}

		public SampleRequestSignal CreateSampleRequestSignal(Guid sourceId, CompositeSessionKey compositeSessionKey,
			IDisplayParameter parameter, long startTime, int sampleCount, SampleDirection sampleDirection)
		{
			// Generates the id, then takes the same path as the explicit-id overload that uses a
			// start time and a count.
			var dataRequestId = Guid.NewGuid();
			return CreateSampleRequestSignal(sourceId, dataRequestId, compositeSessionKey, parameter, startTime, sampleCount, sampleDirection);
		}
	}
}
