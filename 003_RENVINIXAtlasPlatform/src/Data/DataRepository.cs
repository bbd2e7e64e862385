/*
 * Serves data, sample and statistics requests by resolving a parameter data access adapter from
 * the PDA service, attaching it to the request and running the request through ordered pipelines
 * built once in the constructor. Single-session and composite requests each use their own pipeline
 * lists, and each stage receives the result by ref so it can add to it or replace it. The public
 * methods turn an empty outcome into null. Statistics requests go either to one container-level
 * query or to a per-session loop that locks each adapter while it computes, with secondary
 * sessions first mapped to their own ranges.
 */
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Platform.Extensions;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Data;
using RENVINIX.Atlas.Api.Data.ParameterDataAccess;
using RENVINIX.Atlas.Api.Data.Parameters;
using RENVINIX.Atlas.Api.Data.Request;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Extensions;
using RENVINIX.Atlas.Platform.Data.Request;
using RENVINIX.Atlas.Platform.Interfaces.Data;
using RENVINIX.Atlas.Platform.Interfaces.Data.Request;
using RENVINIX.Atlas.Platform.Interfaces.Data.Request.Pipeline;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Platform.Data;

internal sealed class DataRepository : IDataRepository
{
	/// <summary>
	/// Composite data stages run in list order; the loop bound is the count captured beside it at
	/// construction, not the list's current Count.
	/// </summary>
	private readonly IList<ICompositeRequestPipeline> getCompositeDataRequestPipeline;

	private readonly int getCompositeDataRequestPipelineCount;

	private readonly IList<ICompositeSampleRequestPipeline> getCompositeSampleDataRequestPipeline;

	private readonly int getCompositeSampleDataRequestPipelineCount;

	/// <summary>
	/// Pre-request stages, then core data stages, then post-request stages, joined once in the
	/// constructor; unlike the other lists, its Count is read on each loop pass.
	/// </summary>
	private readonly List<IRequestPipeline> getDataRequestPipeline;

	private readonly ILogger logger;

	private readonly IPdaService pdaService;

	private readonly IList<ISampleRequestPipeline> sampleRequestPipeline;

	private readonly int sampleRequestPipelineCount;

	private readonly IGenericXAxisConversionService genericXAxisConversionService;

	private readonly ISessionService sessionService;

	/// <summary>
	/// The order of the AddRange calls fixes the stage order for single-session data requests;
	/// every other list is taken from the factory as it stands.
	/// </summary>
	public DataRepository(ILogger logger, IPdaService pdaService, IDataRequestPipelineFactory pipelineFactory, IGenericXAxisConversionService genericXAxisConversionService, ISessionService sessionService)
	{
		this.logger = logger;
		this.pdaService = pdaService;
		this.genericXAxisConversionService = genericXAxisConversionService;
		this.sessionService = sessionService;
		IList<IRequestPipeline> preRequestPipeline = pipelineFactory.CreatePreRequestPipeline();
		IList<IRequestPipeline> postRequestPipeline = pipelineFactory.CreatePostRequestPipeline();
		getCompositeDataRequestPipeline = pipelineFactory.CreateCompositeDataRequestPipeline();
		getCompositeSampleDataRequestPipeline = pipelineFactory.CreateCompositeSampleRequestPipeline();
		getDataRequestPipeline = new List<IRequestPipeline>();
		getDataRequestPipeline.AddRange(preRequestPipeline);
		getDataRequestPipeline.AddRange(pipelineFactory.CreateDataRequestPipeline());
		getDataRequestPipeline.AddRange(postRequestPipeline);
		getCompositeDataRequestPipelineCount = getCompositeDataRequestPipeline.Count;
		getCompositeSampleDataRequestPipelineCount = getCompositeSampleDataRequestPipeline.Count;
		sampleRequestPipeline = pipelineFactory.CreateSampleRequestPipeline();
		sampleRequestPipelineCount = sampleRequestPipeline.Count;
	}

	/// <summary>
	/// Returns null when the parameter set is unavailable, when the container adapter is missing or
	/// invalidated, or when no stage produced an entry; otherwise returns the dictionary as the
	/// stages left it.
	/// </summary>
	public IDictionary<CompositeSessionKey, IDataResult?>? ProcessCompositeGetDataRequest(CompositeDataRequest request)
	{
		if (!request.ParameterSet.IsAvailable)
		{
			return null;
		}
		// Session keys are only used for auto-fit requests, which also get one adapter per
		// session.
		var keys = request.GetSessionIdentifiersFromRequest();
		var pdaAdapter = pdaService.GetContainerPda(request.CompositeSessionContainerKey, request.ParameterSet);
		if (!ValidateParameterDataAccess(pdaAdapter))
		{
			return null;
		}
		// The difference flag is set before the adapter is attached, so every stage sees the
		// adapter in the mode the parameter instance asks for.
		pdaAdapter!.SetPdaDifference(request.ParameterInstance.IsDifference);
		request.ParameterDataAccess = pdaAdapter;
		if (request is IAutoFitCompositeDataRequest autofitRequest)
		{
			PopulateParameterDataAccessFromRequest(autofitRequest, keys);
		}
		IDictionary<CompositeSessionKey, IDataResult?> dictionaryResult = new Dictionary<CompositeSessionKey, IDataResult?>();
		// Because the dictionary is passed by ref, a stage may swap in a new instance; later
		// stages and the Any check then see that instance.
		for (var requestPipelineIndex = 0; requestPipelineIndex < getCompositeDataRequestPipelineCount; requestPipelineIndex++)
		{
			getCompositeDataRequestPipeline[requestPipelineIndex].Process(request, ref dictionaryResult);
		}
		if (dictionaryResult.Any())
		{
			return dictionaryResult;
		}
		logger.Debug("No data results found for request Id: {0}", request.RequestId);
		return null;
	}

	/// <summary>
	/// Unlike the data variant, this rejects a parameter set with zero available controllers rather
	/// than checking IsAvailable, and only a null adapter stops the request here.
	/// </summary>
	public Dictionary<CompositeSessionKey, ISampleDataResult?>? ProcessCompositeGetSampleDataRequest(ICompositeSampleDataRequest request)
	{
		if (request.ParameterSet.AvailableParameterControllers.Count == 0)
		{
			return null;
		}
		var pdaAdapter = pdaService.GetContainerPda(request.CompositeSessionContainerKey, request.ParameterSet);
		if (pdaAdapter == null)
		{
			return null;
		}
		pdaAdapter!.SetPdaDifference(request.ParameterInstance.IsDifference);
		request.ParameterDataAccess = pdaAdapter;
		var dictionaryResult = new Dictionary<CompositeSessionKey, ISampleDataResult?>();
		for (var requestPipelineIndex = 0; requestPipelineIndex < getCompositeSampleDataRequestPipelineCount; requestPipelineIndex++)
		{
			getCompositeSampleDataRequestPipeline[requestPipelineIndex].Process(request, ref dictionaryResult);
		}
		if (dictionaryResult.Any())
		{
			return dictionaryResult;
		}
		logger.Warning("No data results found for request Id: {0}", request.RequestId);
		return null;
	}

	/// <summary>
	/// Looks up the per-session adapter by the parameter's data access identifier; an invalidated
	/// adapter clears the parameter and yields null.
	/// </summary>
	public IDataResult? ProcessGetDataRequest(IDataRequest request)
	{
		if (!request.ParameterInstance.IsAvailable)
		{
			return null;
		}
		var pda = pdaService.GetCompositePda(request.CompositeSessionKey, request.ParameterInstance.DataAccessIdentifier);
		if (pda == null)
		{
			return null;
		}
		if (pda.IsInvalidated)
		{
			request.ParameterInstance.ClearParameter();
			return null;
		}
		request.ParameterDataAccess = pda;
		// Stages append to this list by ref and the last entry is returned, so a later stage
		// supersedes an earlier one: if a core stage adds one result and a post stage adds a
		// second, the second is returned.
		IList<IDataResult> dataResult = new List<IDataResult>(30);
		for (var requestPipelineIndex = 0; requestPipelineIndex < getDataRequestPipeline.Count; requestPipelineIndex++)
		{
			getDataRequestPipeline[requestPipelineIndex].Process(request, request.ParameterInstance, ref dataResult);
		}
		if (dataResult.Count > 0)
		{
			return dataResult[^1];
		}
		logger.Debug("No data results found for the request Id: {0}", request.RequestId);
		return null;
	}

	/// <summary>
	/// Only a request with no x-axis mapping at Session or MultiSessionCompare level uses the
	/// single container query. Every other case takes the per-session path, including those two
	/// levels when they have a mapping; a Lap request with no mapping, for example, also takes that
	/// path.
	/// </summary>
	public IDataStatisticsResult? ProcessGetDataStatisticsRequest(IDataStatisticsRequest request)
	{
		if (request.XAxisMappingInstance == null)
		{
			if (request.StatisticLevel == StatisticLevel.Session || request.StatisticLevel == StatisticLevel.MultiSessionCompare)
			{
				return ProcessCompositeContainerStatisticsRequest(request);
			}
		}
		return ProcessCompositeStatisticsRequest(request);
	}

	/// <summary>
	/// A parameter whose application name is "Session Details" skips the adapter lookup and the
	/// pipelines and gets a synthetic two-point result.
	/// </summary>
	public ISampleDataResult? ProcessGetSampleDataRequest(ISampleDataRequest request)
	{
		if (!request.ParameterInstance.IsAvailable)
		{
			return null;
		}

		if (request.ParameterInstance.ApplicationName == "Session Details")
		{
			return ProcessSessionDetailData(request);
		}

		var pda = pdaService.GetCompositePda(request.ParameterInstance.CompositeSessionKey, request.ParameterInstance.DataAccessIdentifier);
		if (pda == null)
		{
			return null;
		}
		if (pda.IsInvalidated)
		{
			request.ParameterInstance.ClearParameter();
			return null;
		}
		request.ParameterDataAccess = pda;
		// The result starts with no data and is returned only if some stage set Result; otherwise
		// the method returns null.
		ISampleDataResult dataResult = new SampleDataResult(null, request);
		for (var requestPipelineIndex = 0; requestPipelineIndex < sampleRequestPipelineCount; requestPipelineIndex++)
		{
			sampleRequestPipeline[requestPipelineIndex].Process(request, request.ParameterInstance, ref dataResult);
		}
		return dataResult.Result != null ? dataResult : null;
	}

	/// <summary>
	/// Queries the container adapter once for all sessions. An invalidated adapter clears every
	/// available parameter controller before null is returned.
	/// </summary>
	private IDataStatisticsResult? ProcessCompositeContainerStatisticsRequest(IDataStatisticsRequest request)
	{
		var azc = pdaService.GetContainerPda(request.CompositeSessionContainerKey, request.Parameter);
		if (azc == null)
		{
			return null;
		}
		if (azc.IsInvalidated)
		{
			foreach (var parameterController in request.Parameter.AvailableParameterControllers)
			{
				parameterController.ClearParameter();
			}

			return null;
		}

		// handles the situation where we have more than one session and the parameter pda's have been initilized to be a difference type 
		if (request.Parameter.FirstAvailableParameterController.IsDifference)
		{
			// In difference mode every session key is present but maps to null, so callers see the
			// sessions without values; Add throws if two controllers share a session key.
			var sessionStatistics = new Dictionary<CompositeSessionKey, IStatistics?>();
			foreach (var parameterController in request.Parameter.AvailableParameterControllers)
			{
				sessionStatistics.Add(parameterController.CompositeSessionKey, null!);
			}

			return new DataStatisticsResult(request, sessionStatistics);
		}

		IDataRange range = request.DataRange;
		Dictionary<CompositeSessionKey, IStatistics?>? result;
		// The adapter is locked while it computes, so statistics requests on the same adapter run
		// one at a time; the last argument asks for generated-session statistics only when the
		// request type is OnlyGeneratedSessionStatstics.
		lock (azc)
		{
			result = azc.GetDataStatistics(range.Start, range.Length, request.WeightedStatistics, request.StatisticOption, request.Lap, request.StatisticRequestType == StatisticRequestType.OnlyGeneratedSessionStatstics);
		}

		if (result != null)
		{
			return new DataStatisticsResult(request, result);
		}
		return null;
	}

	/// <summary>
	/// An empty controller set, or a missing container controller, yields an empty result rather
	/// than null, so this path never returns null.
	/// </summary>
	private IDataStatisticsResult? ProcessCompositeStatisticsRequest(IDataStatisticsRequest request)
	{
		var sessionStatistics = new Dictionary<CompositeSessionKey, IStatistics?>();
		if (!request.Parameter.AvailableParameterControllers.Any())
		{
			return new DataStatisticsResult(request, sessionStatistics);
		}

		var compositeSessionContainerController = sessionService.GetCompositeSessionContainerController(request.Parameter.Primary.CompositeSessionKey);
		if (compositeSessionContainerController == null)
		{
			logger.Error("Failed to find CompositeSessionContainer when making a statistics request.");
			return new DataStatisticsResult(request, sessionStatistics);
		}

		// handles the situation where we have more than one session and the parameter pda's have been initilized to be a difference type 
		if (request.Parameter.FirstAvailableParameterController.IsDifference)
		{
			var differenceSessionStatistics = new Dictionary<CompositeSessionKey, IStatistics?>();
			foreach (var parameterController in request.Parameter.AvailableParameterControllers)
			{
				differenceSessionStatistics.Add(parameterController.CompositeSessionKey, null!);
			}

			return new DataStatisticsResult(request, differenceSessionStatistics);
		}

		// Each controller adds at most one entry keyed by its session; a second controller with
		// the same key makes Add throw.
		foreach (var parameterController in request.Parameter.AvailableParameterControllers)
		{
			var compositeSessionKey = parameterController.CompositeSessionKey;
			// An invalidated data access returns false here after clearing the parameter, so the
			// loop skips it.
			if (!TryGetCompositePda(compositeSessionKey, parameterController, out var pda))
			{
				continue;
			}

			// A secondary session is mapped to its own range and is left out of the result when
			// that fails; the primary session uses the request range directly.
			if (!parameterController.IsPrimary)
			{
				if (TryGetStatisticsForSecondarySessionParameterController(request, compositeSessionContainerController, compositeSessionKey, pda!, out var result))
				{
					sessionStatistics.Add(compositeSessionKey, result);
				}
				continue;
			}

			lock (pda!)
			{
				sessionStatistics.Add(compositeSessionKey, pda.GetDataStatistics(request.DataRange, request.StatisticOption, request.WeightedStatistics));
			}
		}
		return new DataStatisticsResult(request, sessionStatistics);
	}

	/// <summary>
	/// SingleOrDefault throws if more than one session has the key; no match counts as disabled.
	/// </summary>
	private bool IsSessionEnabled(IEnumerable<ICompositeSessionController> compositeSessions, CompositeSessionKey compositeSessionKey)
	{
		var session = compositeSessions.SingleOrDefault(session => session.Key == compositeSessionKey);
		return session?.Enabled ?? false;
	}

	/// <summary>
	/// Builds two Pass samples stamped at the request range's start and end, each with value 0,
	/// since a new double array starts zeroed.
	/// </summary>
	private static ISampleDataResult? ProcessSessionDetailData(ISampleDataRequest request)
	{
		var values = new ParameterValues(_ => { });
		var data = new double[2];
		var status = new DataStatusType[2] { DataStatusType.Pass, DataStatusType.Pass };
		var timestamp = new[] { request.DataRange.Start, request.DataRange.End };
		values.AssignData(2, data, timestamp, status);
		values.SampleCount = 2;

		var sampleDataResult = new SampleDataResult(values, request);

		sampleDataResult.Result.AllocDataMinMax(2);
		sampleDataResult.Result.AllocDataFirst(2);
		sampleDataResult.Result.AllocTimestampAndValues(2);
		sampleDataResult.Result.AssignDataMinMax(2, data, data, timestamp, status);
		sampleDataResult.Result.AssignDataFirst(2, data);
		sampleDataResult.Result.AssignTimestamps(timestamp);
		sampleDataResult.Result.AssignTimestampsAndValues(timestamp, data);
		return new SampleDataResult(values, request);
	}

	/// <summary>
	/// Walks the keys from last to first and stores, under each key, the composite adapter found
	/// for it when that adapter exists and is not invalidated; the indexer overwrites any earlier
	/// entry for the same key.
	/// </summary>
	private void PopulateParameterDataAccessFromRequest(IAutoFitCompositeDataRequest request, CompositeSessionKey[] keys)
	{
		for (var i = keys.Length - 1; i >= 0; i--)
		{
			// The identifier comes from the first available controller: DataAccessIdentifier when
			// it is not in difference mode, otherwise Identifier. A null controller leads to a
			// null identifier, so the key is skipped.
			var dataAccessIdentifier = request.ParameterSet.FirstAvailableParameterController is { IsDifference: false } ? request.ParameterSet.FirstAvailableParameterController?.DataAccessIdentifier : request.ParameterSet.FirstAvailableParameterController?.Identifier;
			if (string.IsNullOrEmpty(dataAccessIdentifier))
			{
				continue;
			}

			var key = keys[i];
			var pda = pdaService.GetCompositePda(key, dataAccessIdentifier);
			if (!ValidateParameterDataAccess(pda))
			{
				continue;
			}

			request.CompositeSessionParameterDataAccess[key] = pda;
		}
	}

	/// <summary>
	/// Returns false when no adapter is found, or when the adapter is invalidated, in which case it
	/// first clears the controller's parameter.
	/// </summary>
	private bool TryGetCompositePda(CompositeSessionKey compositeSessionKey, IParameterController parameterController, out ICompositePdaAdapter? compositePdaAdapter)
	{
		compositePdaAdapter = pdaService.GetCompositePda(compositeSessionKey, parameterController.DataAccessIdentifier);
		if (compositePdaAdapter == null)
		{
			return false;
		}
		if (compositePdaAdapter.IsInvalidated)
		{
			parameterController.ClearParameter();
			return false;
		}
		return true;
	}

	/// <summary>
	/// Chooses the range for a secondary session by statistic level and returns false with a null
	/// result when the session is disabled or cannot be found.
	/// </summary>
	private bool TryGetStatisticsForSecondarySessionParameterController(IDataStatisticsRequest request, ICompositeSessionContainerController compositeSessionContainerController, CompositeSessionKey compositeSessionKey, ICompositePdaAdapter pda, out IStatistics? result)
	{
		if (!IsSessionEnabled(compositeSessionContainerController.CompositeSessions, compositeSessionKey))
		{
			logger.Error($"Session {compositeSessionKey} is disabled set in TryGetStatisticsForSecondarySessionParameterController");
			result = null;
			return false;
		}

		if (request.StatisticLevel == StatisticLevel.Session || request.StatisticLevel == StatisticLevel.MultiSessionCompare)
		{
			// The only caller reaches this branch with a mapping set, because Session and
			// MultiSessionCompare requests without one take the container path.
			var compareRange = genericXAxisConversionService.ConvertPrimarySessionRangeToSecondarySessionRanges(request.DataRange, compositeSessionKey, request.XAxisMappingInstance!);
			lock (pda)
			{
				result = pda.GetDataStatistics(compareRange, request.StatisticOption, request.WeightedStatistics);
			}
		}
		else
		{
			var currentSession = compositeSessionContainerController.GetCompositeSession(compositeSessionKey);
			if (currentSession == null)
			{
				logger.Error($"Failed to find session {compositeSessionKey} in set in TryGetStatisticsForSecondarySessionParameterController");
				result = null;
				return false;
			}
			// At Lap level in whole-session compare mode with a mapping, the primary session's
			// point is converted to this session's time and the lap under it is used; otherwise
			// the lap under this session's own current point is used.
			if (request.StatisticLevel == StatisticLevel.Lap)
			{
				var statisticLevelXAxisMappingInstance = request.XAxisMappingInstance;
				if (request.XAxisMappingInstance != null && currentSession.SessionCompareMode.IsWholeSessionMode())
				{
					var primaryTime = currentSession.GetLapRangeUnderPoint(genericXAxisConversionService.ConvertPrimarySessionTimeToSecondarySessionTime(currentSession, compositeSessionContainerController.PrimaryCompositeSession.Point, statisticLevelXAxisMappingInstance));

					lock (pda)
					{
						result = pda.GetDataStatistics(primaryTime, request.StatisticOption, request.WeightedStatistics);
					}
				}
				else
				{
					lock (pda)
					{
						result = pda.GetDataStatistics(currentSession.GetLapRangeUnderCurrentPoint(), request.StatisticOption, request.WeightedStatistics);
					}
				}
			}
			else
			{
				// Any level other than Session, MultiSessionCompare or Lap uses the whole session,
				// from its start time to its end time.
				lock (pda)
				{
					result = pda.GetDataStatistics(new DataRange(currentSession.StartTime,currentSession.EndTime), request.StatisticOption, request.WeightedStatistics);
				}
			}
		}
		return true;
	}

	/// <summary>
	/// An adapter is usable only when it is present and not invalidated.
	/// </summary>
	private static bool ValidateParameterDataAccess(IPdaAdapter? pda)
	{
		return pda is not null && !pda.IsInvalidated;
	}
}
