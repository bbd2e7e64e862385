/*
 * Bridges request signals on the signal bus to dataflow request pipelines and sends their results
 * back as signals. Once Autofac starts it, the class subscribes one handler to each of five
 * request signal types. Each handler pairs the signal's source id with the underlying API request
 * and posts it to the pipeline for that kind, creating the pipeline on first use. Each pipeline
 * gets a sender that turns results into client results through the client data factory, plus a
 * failure callback. Pipeline failures, declined posts and posting exceptions all end in a logged
 * error and a RequestFailedSignal.
 */
using Autofac;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Client.Platform.Data.Signals;
using RENVINIX.Atlas.Client.Platform.Factories;
using RENVINIX.Atlas.Platform.Data.Client;
using RENVINIX.Atlas.Platform.Data.Request;
using System;
using System.Threading.Tasks.Dataflow;

namespace RENVINIX.Atlas.Client.Platform.Data
{
	internal sealed class SignalRequestsManager : IStartable
	{
		#region Fields

		private readonly IClientDataFactory clientDataFactory;
		private readonly ILogger logger;
		private readonly IRequestsPipelineFactory requestsPipelineFactory;
		private readonly ISignalBus signalBus;
		/// <summary>
		/// Each pipeline stays null until the first request of its kind arrives, then is kept and
		/// reused for every later request of that kind.
		/// </summary>
		private ITargetBlock<(Guid, Atlas.Platform.Interfaces.Data.Request.ICompositeSampleDataRequest)> targetCompositeSamplePipeline;
		private ITargetBlock<(Guid, Atlas.Platform.Interfaces.Data.Request.ICompositeDataRequest)> targetDataCompositePipeline;
		private ITargetBlock<(Guid, Atlas.Platform.Interfaces.Data.Request.IDataRequest)> targetDataPipeline;
		private ITargetBlock<(Guid, Api.Data.Request.IDataStatisticsRequest)> targetIDataStatisticsPipeline;
		private ITargetBlock<(Guid, Atlas.Platform.Interfaces.Data.Request.ISampleDataRequest)> targetSamplePipeline;

		#endregion Fields

		#region Constructors

		/// <summary>
		/// Only stores the dependencies; subscriptions wait for Start.
		/// </summary>
		public SignalRequestsManager(ILogger logger, IRequestsPipelineFactory requestsPipelineFactory, ISignalBus signalBus, IClientDataFactory clientDataFactory)
		{
			this.logger = logger;
			this.requestsPipelineFactory = requestsPipelineFactory;
			this.signalBus = signalBus;
			this.clientDataFactory = clientDataFactory;
		}

		#endregion Constructors

		#region Methods

		/// <summary>
		/// Autofac calls Start for IStartable components when the container is built; no request
		/// signal reaches this class before these subscriptions exist.
		/// </summary>
		public void Start()
		{
			InitialiseHandlers();
		}

		/// <summary>
		/// Result senders wrap the pipeline's raw result with the client data factory and publish
		/// it, using the tuple's Guid as the signal's source id.
		/// </summary>
		private void CompositeDataResultSignalSender((Guid, Atlas.Platform.Interfaces.Data.Request.ICompositeDataResult) result)
		{
			signalBus.Send(new CompositeDataResultSignal(result.Item1, clientDataFactory.CreateCompositeResult(result.Item2)));
		}

		private void CompositeSampleResultSignalSender((Guid, Atlas.Platform.Interfaces.Data.Request.ICompositeSampleDataResult) result)
		{
			signalBus.Send(new CompositeSampleResultSignal(result.Item1, clientDataFactory.CreateCompositeResult(result.Item2)));
		}

		private void DataResultSignalSender((Guid, Api.Data.Request.IDataResult) result)
		{
			signalBus.Send(new DataResultSignal(result.Item1, clientDataFactory.CreateResult(result.Item2)));
		}

		/// <summary>
		/// Statistics results use CreateStatisticsResult and arrive as IStatisticsResult, not
		/// IResult.
		/// </summary>
		private void DataStatisticsResultSignalSender((Guid, Api.Data.Request.IDataStatisticsResult) result)
		{
			signalBus.Send(new DataStatisticsResultSignal(result.Item1, clientDataFactory.CreateStatisticsResult(result.Item2)));
		}

		private void HandleCompositeDataRequestSignal(CompositeDataRequestSignal signal)
		{
			// The tuple's first item is the requester's source id; LogFailedRequest reports it as
			// the owner when posting fails.
			var value = (signal.SourceId, signal.RequestInternal.RequestInternal as CompositeDataRequest);
			PostCompositeDataRequest(value);
		}

		private void HandleCompositeSampleRequestSignal(CompositeSampleRequestSignal signal)
		{
			// Composite sample requests take the CompositeSampleDataRequest path, separate from
			// composite data requests, though both signals carry ICompositeRequestInternal.
			var value = (signal.SourceId, signal.RequestInternal.RequestInternal as CompositeSampleDataRequest);
			PostCompositeSampleRequest(value);
		}

		private void HandleDataRequestSignal(DataRequestSignal signal)
		{
			var value = (signal.SourceId, signal.RequestInternal.RequestInternal as Atlas.Platform.Interfaces.Data.Request.IDataRequest);
			PostDataRequest(value);
		}

		private void HandleDataStatisticsRequestSignal(DataStatisticsRequestSignal signal)
		{
			// No cast is needed here: the statistics signal already exposes its request as
			// IDataStatisticsRequest.
			var value = (signal.SourceId, signal.RequestInternal.RequestInternal);
			PostDataStatisticsRequest(value);
		}

		private void HandleSampleRequestSignal(SampleRequestSignal signal)
		{
			var value = (signal.SourceId, signal.RequestInternal.RequestInternal as Atlas.Platform.Interfaces.Data.Request.ISampleDataRequest);
			PostSampleRequest(value);
		}

		private void InitialiseHandlers()
		{
			// Only request signals are subscribed to; this class sends result and failure signals
			// but never handles them.
			signalBus.Subscribe<DataRequestSignal>(HandleDataRequestSignal);
			signalBus.Subscribe<CompositeDataRequestSignal>(HandleCompositeDataRequestSignal);
			signalBus.Subscribe<SampleRequestSignal>(HandleSampleRequestSignal);
			signalBus.Subscribe<CompositeSampleRequestSignal>(HandleCompositeSampleRequestSignal);
			signalBus.Subscribe<DataStatisticsRequestSignal>(HandleDataStatisticsRequestSignal);
		}

		/// <summary>
		/// Logs the failure and sends a RequestFailedSignal to the requester, which gets no result
		/// for this request.
		/// </summary>
		private void LogFailedRequest(Guid ownerId, Guid requestId, string message)
		{
			logger.Error($"Unable to execute data request '{requestId}' for owner '{ownerId}'. {message}.");
			signalBus.Send(new RequestFailedSignal(ownerId, requestId, message));
		}

		private void PostCompositeDataRequest((Guid, CompositeDataRequest) request)
		{
			if (targetDataCompositePipeline == null)
			{
				// The failure callback reports pipeline failures the same way as posting failures:
				// the failed request's DataRequestId and the exception message go to
				// LogFailedRequest.
				targetDataCompositePipeline = requestsPipelineFactory.CreateCompositeDataRequestPipeline(CompositeDataResultSignalSender, (ownerId, failed, exception) => LogFailedRequest(ownerId, failed.DataRequestId, exception.Message));
			}

			try
			{
				// Post returns false when the block declines the message; that fails the request as
				// a thrown exception does.
				if (!targetDataCompositePipeline.Post(request)) throw new InvalidOperationException("The request pipeline declined the request");
			}
			catch (Exception ex)
			{
				// Catching every exception keeps a failing post from escaping the bus handler; the
				// requester learns of it only through the RequestFailedSignal.
				LogFailedRequest(request.Item1, request.Item2.DataRequestId, ex.Message);
			}
		}

		private void PostCompositeSampleRequest((Guid, CompositeSampleDataRequest) request)
		{
			if (targetCompositeSamplePipeline == null)
			{
				targetCompositeSamplePipeline = requestsPipelineFactory.CreateCompositeSamplePipeline(CompositeSampleResultSignalSender, (ownerId, failed, exception) => LogFailedRequest(ownerId, failed.DataRequestId, exception.Message));
			}

			try
			{
				if (!targetCompositeSamplePipeline.Post(request)) throw new InvalidOperationException("The request pipeline declined the request");
			}
			catch (Exception ex)
			{
				LogFailedRequest(request.Item1, request.Item2.DataRequestId, ex.Message);
			}
		}

		private void PostDataRequest((Guid, Atlas.Platform.Interfaces.Data.Request.IDataRequest) request)
		{
			if (targetDataPipeline == null)
			{
				targetDataPipeline = requestsPipelineFactory.CreateDataRequestPipeline(DataResultSignalSender, (ownerId, failed, exception) => LogFailedRequest(ownerId, failed.DataRequestId, exception.Message));
			}

			try
			{
				if (!targetDataPipeline.Post(request)) throw new InvalidOperationException("The request pipeline declined the request");
			}
			catch (Exception ex)
			{
				LogFailedRequest(request.Item1, request.Item2.DataRequestId, ex.Message);
			}
		}

		private void PostDataStatisticsRequest((Guid, Api.Data.Request.IDataStatisticsRequest) request)
		{
			if (targetIDataStatisticsPipeline == null)
			{
				targetIDataStatisticsPipeline = requestsPipelineFactory.CreateDataStatisticsPipeline(DataStatisticsResultSignalSender, (ownerId, failed, exception) => LogFailedRequest(ownerId, failed.DataRequestId, exception.Message));
			}

			try
			{
				if (!targetIDataStatisticsPipeline.Post(request)) throw new InvalidOperationException("The request pipeline declined the request");
			}
			catch (Exception ex)
			{
				LogFailedRequest(request.Item1, request.Item2.DataRequestId, ex.Message);
			}
		}

		/// <summary>
		/// The element names are only labels; the tuple still converts to the pipeline's (Guid,
		/// ISampleDataRequest) element type.
		/// </summary>
		private void PostSampleRequest((Guid sourceId, Atlas.Platform.Interfaces.Data.Request.ISampleDataRequest request) request)
		{
			if (targetSamplePipeline == null)
			{
				// Same lazy creation as the other pipelines; SampleResultSignalSender turns each
				// sample result into a SampleResultSignal.
				targetSamplePipeline = requestsPipelineFactory.CreateSampleRequestPipeline(SampleResultSignalSender, (ownerId, failed, exception) => LogFailedRequest(ownerId, failed.DataRequestId, exception.Message));
			}

			try
			{
				if (!targetSamplePipeline.Post(request)) throw new InvalidOperationException("The request pipeline declined the request");
			}
			catch (Exception ex)
			{
				LogFailedRequest(request.sourceId, request.request.DataRequestId, ex.Message);
			}
		}

		private void SampleResultSignalSender((Guid, Api.Data.Request.ISampleDataResult) result)
		{
			// Sample results go through the same CreateResult path as data results, so both arrive
			// as IResult.
			signalBus.Send(new SampleResultSignal(result.Item1, clientDataFactory.CreateResult(result.Item2)));
		}

		#endregion Methods
	}
}
