/*
 * Serves composite parameter data requests by checking the requested range, building a timestamp
 * per sample along the request's axis mapping (or the default X axis mapping), and querying
 * parameter data access objects, writing one result per composite session into the caller's
 * dictionary. Auto-fit requests take a separate path: the primary session is queried at those
 * timestamps, and each other session is queried at timestamps found by projecting every primary
 * timestamp's axis position into that session, optionally rescaled per lap and shifted by the
 * session's generic offset. These projected timestamps are cached per compared session in a buffer
 * manager under a lock and reused while the primary timestamps, offset and compare lap stay the
 * same. A session's cache entry is removed when the session service reports that composite session
 * unloaded.
 */
namespace RENVINIX.Atlas.Platform.Data.Request.Pipelines
{
  using System;
  using System.Linq;
  using System.Collections.Generic;
  using RENVINIX.Atlas.Api;
  using RENVINIX.Atlas.Api.AxisMapping;
  using RENVINIX.Atlas.Api.Data;
  using RENVINIX.Atlas.Api.Data.ParameterDataAccess;
  using RENVINIX.Atlas.Api.Data.Request;
  using RENVINIX.Atlas.Api.Data.Sessions;
  using RENVINIX.Atlas.Api.Core.Diagnostics;
  using RENVINIX.Atlas.Api.Extensions;
  using RENVINIX.Atlas.Platform.Interfaces.Data.Request;
  using RENVINIX.Atlas.Platform.Interfaces.Data.Request.Pipeline;
  using SELNEVO.Core;

  /// <summary>
  /// Pipeline for retrieving parameter data.
  /// </summary>
  internal class GetCompositeDataPipeline : ICompositeRequestPipeline
  {
    #region Fields

    /// <summary>
    /// Serializes the check-then-rebuild of distance timestamp buffers across concurrent calls on
    /// this instance, so one caller never reads a buffer's MappedTimestampInfos while another is
    /// appending to it.
    /// </summary>
    private readonly object secondarySessionDistanceLocker = new object();
    private readonly IAutoFitHelper autoFitHelper;
    private readonly IDefaultXAxisMappingProvider defaultXAxisMappingProvider;
    private readonly IDistanceTimestampsBufferManager distanceTimestampsBufferManager;
    private readonly ILogger logger;
    private readonly ISessionService sessionService;

    #endregion

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="GetCompositeDataPipeline" /> class.
    /// </summary>
    /// <param name="defaultXAxisMappingProvider">Default X axis provider.</param>
    /// <param name="sessionService">Session service.</param>
    /// <param name="logger">Logger.</param>
    /// <param name="autoFitHelper">Auto fit helper.</param>
    /// <param name="distanceTimestampsBufferManager">Buffer for storing distance per timestamp.</param>
    public GetCompositeDataPipeline(IDefaultXAxisMappingProvider defaultXAxisMappingProvider, ISessionService sessionService, ILogger logger, IAutoFitHelper autoFitHelper, IDistanceTimestampsBufferManager distanceTimestampsBufferManager)
    {
      this.defaultXAxisMappingProvider = defaultXAxisMappingProvider;
      this.sessionService = sessionService;
      this.logger = logger;
      this.autoFitHelper = autoFitHelper;
      this.distanceTimestampsBufferManager = distanceTimestampsBufferManager;
      // Cached timestamp buffers are keyed by composite session, so this subscription drops a
      // session's buffer as soon as that session unloads.
      this.sessionService.CompositeSessionUnloaded += this.HandleSessionServiceCompositeSessionUnloaded;
    }
    #endregion

    #region Public Methods

    /// <summary>
    /// Process data for the specified request.
    /// </summary>
    /// <param name="request">The request.</param>
    /// <param name="results">The processed data for the specified request.</param>
    /// <returns>True if the pipeline processed the request, otherwise false.</returns>
    public bool Process(CompositeDataRequest request, ref IDictionary<CompositeSessionKey, IDataResult> results)
    {
      // Ensure that the sample count is greater than 1.
      if (request.DataRange.SampleCount <= 1)
      {
        // Returning false tells the caller this pipeline did not handle the request and leaves
        // results untouched; sample counts of 0 or 1 are rejected here.
        return false;
      }

      // Ensure we have a valid time range and interval.
      IDataRange dataRange = request.DataRange;

      if (dataRange.Equals(null))
      {
        return false;
      }

      // A zero or negative interval means no usable spacing between samples, so the request is
      // declined.
      if (dataRange.SampleInterval <= 0)
      {
        return false;
      }

      // Perform the work.
      //If the axis mapping instance is null, then it is time so no need to
      //get all the data for the axis in case of adhoc axes
      if ((request.AxisMappingInstance == null) || (request.AxisMappingInstance.MappingName == "Time"))
      {

        if (dataRange.SampleCount > 0)
        {
          // On the time axis the request is copied over the same range; the copy keeps the
          // concrete request type, so the type test below still sends auto-fit requests down the
          // auto-fit path.
          var subRequest = CreateSubRequest(request, dataRange);
          if (subRequest is IAutoFitCompositeDataRequest newRequest)
          {
            this.GetNextDataWithAutoFit(newRequest, ref results);
          }
          else
          {
            GetNextData(subRequest, ref results);
          }
        }
      }
      else
      {
        // Non-time axes use the request as given, with no copy.
        if (request is IAutoFitCompositeDataRequest autoFitRequest)
        {
          this.GetNextDataWithAutoFit(autoFitRequest, ref results);
        }
        else
        {
          this.GetNextData(request, ref results);
        }

      }
      // True whenever validation passes, even if a later step returned early without adding any
      // result, for example when the session container can no longer be found.
      return true;
    }

    /// <summary>
    /// Splits the primary timestamps into runs by the primary lap containing each one, e.g.
    /// timestamps [10,20,30,40] with lap A 0–25 and lap B 25–50 give A offset 0 count 2 and B
    /// offset 2 count 2. A lap already in the dictionary never starts a new run, so each lap's
    /// timestamps must be contiguous.
    /// </summary>
    private IDictionary<ILap, CompareLapSegment> CreateCompareLapSegments(SessionCompareMode compareMode, ICompositeSessionController primarySession, ICompositeSessionController slaveSession, ILap compareLap, long[] timestamps)
    {
      Dictionary<ILap, CompareLapSegment> compareLapSegments = new Dictionary<ILap, CompareLapSegment>();
      int timestampCount = timestamps.Length;
      int timestampLastSegment = 0;
      ILap lastTimestampLap = null;

      // Whole-session mode produces at most one entry, keyed by the primary's first lap and
      // covering the full array; its percentage difference stays 0. No laps or no timestamps gives
      // an empty dictionary.
      if (compareMode.IsWholeSessionMode())
      {
        if (timestampCount > 0)
        {
          // For whole session mode the lap is the same for entire session
          lastTimestampLap = primarySession.Laps.FirstOrDefault();

          if (lastTimestampLap != null)
          {
            compareLapSegments.Add(lastTimestampLap, new CompareLapSegment(lastTimestampLap)
            {
              TimestampSegment = new ArraySegment<long>(timestamps)
            });
          }
        }
      }
      else
      {
        for (int i = 0; i < timestampCount; i++)
        {
          long timestamp = timestamps[i];
          ILap currentTimestampLap = lastTimestampLap;

          // The previous lap is reused while the timestamp falls in its half-open [StartTime,
          // EndTime) span; a lap with no end time always forces a fresh lookup.
          if (currentTimestampLap is null || currentTimestampLap.EndTime is null || !(timestamp >= currentTimestampLap.StartTime && timestamp < currentTimestampLap.EndTime))
          {
            // A null result starts no run: timestamps after a lap stay inside that lap's run, and
            // timestamps before the first lap found belong to no run at all.
            currentTimestampLap = primarySession.GetLapUnderPoint(timestamp);
          }

          if (currentTimestampLap != null && !compareLapSegments.TryGetValue(currentTimestampLap, out CompareLapSegment currentCompareLap))
          {
            currentCompareLap = new CompareLapSegment(currentTimestampLap);
            compareLapSegments.Add(currentTimestampLap, currentCompareLap);

            if (compareLap != null)
            {
              // Compares the primary lap's duration with the compare lap's duration; a lap that
              // has no end time is measured up to its own session's end time.
              currentCompareLap.PercentageDifferenceToCompareLap = autoFitHelper.CalculatePercentageDifference(
                (currentTimestampLap.EndTime ?? primarySession.EndTime) - currentTimestampLap.StartTime,
                (compareLap.EndTime ?? slaveSession.EndTime) - compareLap.StartTime);
            }

            if (lastTimestampLap != null && compareLapSegments.TryGetValue(lastTimestampLap, out CompareLapSegment lastCompareLap))
            {
              // Closes the previous lap's run just before index i, so its count is i minus the
              // index where it started.
              lastCompareLap.TimestampSegment = new ArraySegment<long>(timestamps, timestampLastSegment, i - timestampLastSegment);
            }

            lastTimestampLap = currentTimestampLap;
            timestampLastSegment = i;
          }
        }

        // The last lap's run is still open after the loop and extends to the end of the array.
        if (lastTimestampLap != null && compareLapSegments.TryGetValue(lastTimestampLap, out CompareLapSegment currentLap))
        {
          currentLap.TimestampSegment = new ArraySegment<long>(timestamps, timestampLastSegment, timestampCount - timestampLastSegment);
        }
      }

      return compareLapSegments;
    }

    /// <summary>
    /// Builds an array index-aligned with AvailableParameterControllers, holding one session key
    /// per parameter controller; duplicate keys are kept as they are.
    /// </summary>
    private CompositeSessionKey[] CreateSessionIdentifiersFromRequest(ICompositeDataRequest request)
    {
      var parameterCount = request.ParameterSet.AvailableParameterControllers.Count();
      //NOTE: Do not do LINQ in this particular function, as it gets called a lot in AA.
      var sessionKeys = new CompositeSessionKey[parameterCount];
      for (int i = parameterCount - 1; i >= 0; i--)
        sessionKeys[i] = request.ParameterSet.AvailableParameterControllers[i].CompositeSessionKey;
      return sessionKeys;
    }

    /// <summary>
    /// The type checks run in this order, so a timestamp request gets a timestamp copy that also
    /// carries MappedTimestamps; any other type falls back to a plain CompositeDataRequest copy.
    /// </summary>
    private static CompositeDataRequest CreateSubRequest(CompositeDataRequest request, IDataRange subRange)
    {
      // Create the sub request...
      if (request is TimestampCompositeDataRequest)
      {
        return
          new TimestampCompositeDataRequest(((TimestampCompositeDataRequest)request))
          {
            DataRange = subRange,
            Flags = request.Flags,
            SampleMode = request.SampleMode,
            ParameterSet = request.ParameterSet,
            ParameterDataAccess = request.ParameterDataAccess,
            ParameterInstance = request.ParameterInstance,
            AxisMappingInstance = request.AxisMappingInstance,
            DesiredInterval = request.DesiredInterval,
            MappedTimestamps = ((TimestampCompositeDataRequest)request).MappedTimestamps,
            PartialSampleToAdvance = request.PartialSampleToAdvance
          };
      }

      if (request is AutoFitCompositeDataRequest)
      {
        return
          new AutoFitCompositeDataRequest(((AutoFitCompositeDataRequest)request))
          {
            DataRange = subRange,
            Flags = request.Flags,
            SampleMode = request.SampleMode,
            ParameterSet = request.ParameterSet,
            ParameterDataAccess = request.ParameterDataAccess,
            ParameterInstance = request.ParameterInstance,
            AxisMappingInstance = request.AxisMappingInstance,
            DesiredInterval = request.DesiredInterval,
            PartialSampleToAdvance = request.PartialSampleToAdvance
          };
      }

      return
        new CompositeDataRequest(request)
        {
          DataRange = subRange,
          Flags = request.Flags,
          SampleMode = request.SampleMode,
          ParameterSet = request.ParameterSet,
          ParameterDataAccess = request.ParameterDataAccess,
          ParameterInstance = request.ParameterInstance,
          AxisMappingInstance = request.AxisMappingInstance,
          DesiredInterval = request.DesiredInterval,
          PartialSampleToAdvance = request.PartialSampleToAdvance
        };
    }

    /// <summary>
    /// Produces one result for a compared session, laid out on the primary's timestamps, with each
    /// sample read from the compare session at the position that matches it.
    /// </summary>
    private void GetDataForSecondarySession(IAutoFitCompositeDataRequest request, ICompositeSessionController primaryCompositeSession,
      ICompositeSessionController compareCompositeSession, TimestampValuesBase primaryMappedTimestamps,
      ref IDictionary<CompositeSessionKey, IDataResult> results)
    {
      // Set up data.
      int sampleCount = request.DataRange.SampleCount;

      // NOTE: This can happen when loading a mixture of compatible and non-compatible XDMs
      if (request.AxisMappingInstance == null)
      {
        // Returns without writing any result for this session.
        return;
      }

      // Get the generic offset...
      SessionCompareMode compareMode = compareCompositeSession.SessionCompareMode;
      // The shift between this session and the primary, in the request axis's generic units; it is
      // added to every projected position and is also part of the cache key.
      double genericOffset = compareCompositeSession.ToGenericOffset(request.AxisMappingInstance);
      double compareLapLength = 0;
      ILap compareLap = null;

      // Lap modes compare against one chosen lap of the compared session; if that lap cannot be
      // found, no result is written.
      if (compareMode.IsLapMode())
      {
        compareLap = compareCompositeSession.GetLap(compareCompositeSession.CompareLapId,
          compareCompositeSession.CompareLapSessionKey);

        if (compareLap == null)
        {
          return;
        }

        // The length of the target lap used when rescaling primary positions during auto-fit.
        compareLapLength = request.AxisMappingInstance.GetLapLength(compareCompositeSession, compareLap);
      }

      long[] primaryTimestamps = primaryMappedTimestamps.Timestamp;
      // Segments are built on every call, even when the cached buffer turns out to be valid and
      // they go unused.
      IDictionary<ILap, CompareLapSegment> compareLapSegments = this.CreateCompareLapSegments(compareMode, primaryCompositeSession, compareCompositeSession, compareLap, primaryTimestamps);
      ParameterValues parameterValuesToReturn = new ParameterValues();

      // Allocate memory...
      if (request.SampleMode == SampleMode.MinMaxAggregate ||
          request.SampleMode == SampleMode.MinMaxEnvelope)
      {
        // Min/max modes allocate DataMin and DataMax rather than Data, so the copy and NaN steps
        // below must branch on the same condition.
        parameterValuesToReturn.AllocDataMinMax(sampleCount);
      }
      else
      {
        parameterValuesToReturn.AllocData(sampleCount);
      }

      parameterValuesToReturn.AllocTimestampValues(sampleCount);
      parameterValuesToReturn.SampleCount = sampleCount;

      IList<SlaveMappedTimestampInfo> slaveMappedTimestampInfos;

      // The buffer lookup, the rebuild and the snapshot all happen inside the lock; the data
      // queries run after it is released.
      lock (this.secondarySessionDistanceLocker)
      {
        DistanceTimestampBufferInfo currentDistanceTimestampBufferInfo;
        bool existingBuffer = distanceTimestampsBufferManager.TryGetBuffer(compareCompositeSession.Key, out currentDistanceTimestampBufferInfo);
        bool bufferIsValid = false;

        // The buffer is reused only if the primary timestamps match element by element, the offset
        // matches as judged by ExtendedMath.Is, and, outside whole-session mode, the compare lap
        // number matches.
        if (existingBuffer && primaryTimestamps.SequenceEqual(currentDistanceTimestampBufferInfo.PrimaryTimestamps) &&
            ExtendedMath.Is(genericOffset, currentDistanceTimestampBufferInfo.Offset) &&
            (!compareMode.IsWholeSessionMode() ? currentDistanceTimestampBufferInfo.CompareLap?.Number == compareLap?.Number : true))
        {
          bufferIsValid = true;
        }
        else
        {
          // The entries computed below are appended to the buffer returned here.
          currentDistanceTimestampBufferInfo = distanceTimestampsBufferManager.AddOrUpdateBuffer(compareCompositeSession.Key, primaryTimestamps, compareLap, genericOffset);
        }

        if (!bufferIsValid)
        {
          IGenericDataRange genericRange = request.AxisMappingInstance.CalculateGenericRange(request.DataRange.Start, request.DataRange.End);
          // Generic span per sample, e.g. a range of 0–1000 over 500 samples gives 2.0; it is
          // stored as every TimestampValue and later copied into the result.
          double resolution = (genericRange.End - genericRange.Start) / sampleCount;
          double compareLapAutoFitLimit = compareCompositeSession.AutoFitLimit;

          foreach (KeyValuePair<ILap, CompareLapSegment> compareLap2 in compareLapSegments)
          {
            double difference = compareLap2.Value.PercentageDifferenceToCompareLap;
            // Auto-fit applies only in lap mode with AutoFitLaps enabled and a duration difference
            // above double.Epsilon and at most AutoFitLimit; whole-session segments keep a
            // difference of 0, so they are never fitted.
            bool doCompareLapAutoFit = SessionCompareModeExtensions.IsLapMode(compareMode) && compareCompositeSession.AutoFitLaps && difference <= compareLapAutoFitLimit && difference > double.Epsilon;

            int samplesToAdvance = compareLap2.Value.TimestampSegment.Count;
            int segmentOffset = compareLap2.Value.TimestampSegment.Offset;
            TimestampValuesBase calculatedTimestampsToQueryWith = new TimestampValuesBase();
            calculatedTimestampsToQueryWith.AllocTimestampAndValues(samplesToAdvance);

            // Primary lap length is only needed when fitting; otherwise it is 0 and unused.
            double lapLength = doCompareLapAutoFit ? request.AxisMappingInstance.GetLapLength(compareLap2.Key) : 0;

            int validCalculatedSamples = 0;

            for (int i = 0; i < samplesToAdvance; i++)
            {
              long primaryTimestamp = primaryMappedTimestamps.Timestamp[segmentOffset + i];

              // Calculate the mapped axis position in the lap of the primary.
              double absolutePositionInLap = compareMode.IsWholeSessionMode() ?
                request.AxisMappingInstance.GetAbsoluteAxisValueIntoSessionAtTimestamp(primaryCompositeSession, primaryTimestamp) :
                request.AxisMappingInstance.GetValueIntoLapOf(primaryTimestamp);

              double value;

              if (doCompareLapAutoFit)
              {
                // Rescales the primary position using the primary lap length and the compare lap
                // length.
                value = autoFitHelper.AutoFitValue(absolutePositionInLap, lapLength, compareLapLength);
              }
              else
              {
                value = absolutePositionInLap;
              }

              // The offset is added after fitting, so it shifts the position as measured in the
              // compared session.
              value += genericOffset;

              // Find the timestamp that would be used.
              long timestampToQueryWith = compareMode.IsWholeSessionMode() ?
                request.AxisMappingInstance.CalculateTimeFromAbsoluteValue(compareCompositeSession, value) :
                request.AxisMappingInstance.CalculateTimeFromValue(compareCompositeSession, compareLap.StartTime, PanningDirection.Forward, value);

              // Count the sample if the timestamp is valid.
              if (timestampToQueryWith > 0)
              {
                // Only a positive timestamp counts as valid, yet every computed timestamp is
                // stored; the later copy covers the first validCalculatedSamples slots from the
                // segment offset.
                validCalculatedSamples++;
              }
              calculatedTimestampsToQueryWith.Timestamp[i] = timestampToQueryWith;
              calculatedTimestampsToQueryWith.TimestampValues[i] = resolution;
            }

            // If no sample in a segment maps to a positive timestamp, that segment is skipped and
            // its positions keep their preallocated values.
            if (validCalculatedSamples == 0)
            {
              continue;
            }

            // Records the calculated timestamps together with the position in the result where
            // their values belong.
            currentDistanceTimestampBufferInfo.MappedTimestampInfos.Add(new SlaveMappedTimestampInfo(calculatedTimestampsToQueryWith, segmentOffset, validCalculatedSamples));
          }
        }

        // Takes a copy of the list so the query loop below can run outside the lock.
        slaveMappedTimestampInfos = currentDistanceTimestampBufferInfo.MappedTimestampInfos.ToList();
      }

      // Process each timestamp info object
      foreach (SlaveMappedTimestampInfo mappedTimestampInfo in slaveMappedTimestampInfos)
      {
        TimestampValuesBase timestampsToQueryWith = mappedTimestampInfo.TimestampValuesBase;
        int offset = mappedTimestampInfo.Offset;
        int samplesToQuery = mappedTimestampInfo.SamplesToQuery;

        // Get the parameter values.
        ParameterValues parameterValuesFromCalculatedTimestamp = this.RequestData(request, compareCompositeSession.Key, timestampsToQueryWith);

        if (parameterValuesFromCalculatedTimestamp != null)
        {
          // Copy the values from the calculated parameter values into the parameter values to return.
          Array.Copy(timestampsToQueryWith.TimestampValues, 0, parameterValuesToReturn.TimestampValues, offset, samplesToQuery);
          if (request.SampleMode == SampleMode.MinMaxAggregate ||
              request.SampleMode == SampleMode.MinMaxEnvelope)
          {
            Array.Copy(parameterValuesFromCalculatedTimestamp.DataMin, 0, parameterValuesToReturn.DataMin, offset, samplesToQuery);
            Array.Copy(parameterValuesFromCalculatedTimestamp.DataMax, 0, parameterValuesToReturn.DataMax, offset, samplesToQuery);
          }
          else
          {
            Array.Copy(parameterValuesFromCalculatedTimestamp.Data, 0, parameterValuesToReturn.Data, offset, samplesToQuery);
          }

          Array.Copy(parameterValuesFromCalculatedTimestamp.DataStatus, 0, parameterValuesToReturn.DataStatus, offset, samplesToQuery);
        }
      }

      // Marks samples past the end of the compared session: its end position minus the offset is
      // converted into a primary timestamp, e.g. an end at 5000 with offset 200 gives primary
      // position 4800, and any primary timestamp after that point is blanked.
      if (compareMode.IsWholeSessionMode())
      {
        double primarySessionEndPosition =
          request.AxisMappingInstance.GetAbsoluteAxisValueIntoSessionAtTimestamp(compareCompositeSession, compareCompositeSession.EndTime);
        long primarySessionEndTimestamp =
          request.AxisMappingInstance.CalculateTimeFromAbsoluteValue(primaryCompositeSession, primarySessionEndPosition - genericOffset);

        for (int i = 0; i < primaryTimestamps.Length; i++)
        {
          if (primaryTimestamps[i] > primarySessionEndTimestamp)
          {
            if (request.SampleMode == SampleMode.MinMaxAggregate ||
                request.SampleMode == SampleMode.MinMaxEnvelope)
            {
              parameterValuesToReturn.DataMax[i] = double.NaN;
              parameterValuesToReturn.DataMin[i] = double.NaN;
            }
            else
            {
              parameterValuesToReturn.Data[i] = double.NaN;
            }
            // NaN clears the value, and the status records that no further data exists there.
            parameterValuesToReturn.DataStatus[i] = DataStatusType.NoFurtherData;
          }
        }
      }

      // Assign timestamps
      parameterValuesToReturn.AssignTimestamps(primaryTimestamps);

      // Add it to the list of return values.
      results[compareCompositeSession.Key] = new DataResult(parameterValuesToReturn, request);
    }

    /// <summary>
    /// Non-auto-fit path: builds one set of mapped timestamps and queries every session with it
    /// through the request's single parameter data access.
    /// </summary>
    private void GetNextData(ICompositeDataRequest request, ref IDictionary<CompositeSessionKey, IDataResult> results)
    {
      int length = request.DataRange.SampleCount;
      bool isTimestampCompositeDataRequest = request is ITimestampCompositeDataRequest;
      CompositeSessionKey[] sessionIdentifiers = this.CreateSessionIdentifiersFromRequest(request);

      // Get the mapped timestamps
      TimestampValuesBase mappedTimestamps = new TimestampValuesBase();
      mappedTimestamps.AllocTimestampAndValues(length);

      // Timestamp requests copy from timestamps they already carry instead of mapping the range
      // again.
      if (isTimestampCompositeDataRequest)
      {
        // FYI: This happens when a TimestampCompositeDataRequest is passed in (e.g., when dragging a laptrack).
        this.PopulateTimestampsForRequest(((ITimestampCompositeDataRequest)request), mappedTimestamps, length);
      }
      else
      {
        if (request.AxisMappingInstance != null)
        {
          // Fills mappedTimestamps in place with one timestamp per requested sample.
          request.AxisMappingInstance.GetMappedTimestampsInRange(request.DataRange.Start, request.DataRange.End, request.DataRange.SampleCount,
                                                                 request.DesiredInterval, request.Flags.HasBitFlag(DataRequestFlags.GetAllDataBeforeStartTimeStamp), mappedTimestamps);
        }
        else
        {
          defaultXAxisMappingProvider.DefaultXAxisMappingInstance.GetMappedTimestampsInRange(request.DataRange.Start, request.DataRange.End, request.DataRange.SampleCount,
                 request.DesiredInterval, request.Flags.HasBitFlag(DataRequestFlags.GetAllDataBeforeStartTimeStamp), mappedTimestamps);
        }
      }

      // Request the parameter data
      this.RequestData(request, sessionIdentifiers, mappedTimestamps, ref results);
    }

    /// <summary>
    /// Queries the primary session at the mapped timestamps, then queries each other session
    /// through the projection in GetDataForSecondarySession.
    /// </summary>
    private void GetNextDataWithAutoFit(IAutoFitCompositeDataRequest autoFitDataRequest, ref IDictionary<CompositeSessionKey, IDataResult> result)
    {
      // Set up data.
      int sampleCount = autoFitDataRequest.DataRange.SampleCount;
      CompositeSessionKey[] sessionIds = this.CreateSessionIdentifiersFromRequest(autoFitDataRequest);
      int parameterCount = sessionIds.Length;

      ICompositeSessionContainerController sessionContainer = sessionService.CompositeSessionContainerControllers
              .FirstOrDefault(x => x.Key == autoFitDataRequest.CompositeSessionContainerKey);
      // Returns with results unchanged.
      if (sessionContainer == null) // could be that session closing and no longer found
        return;
      ICompositeSessionController primaryCompositeSession = sessionContainer.PrimaryCompositeSession;
      TimestampValuesBase dataRangeMappedTimestamps = new TimestampValuesBase();
      // With no parameters, neither the primary query nor the secondary loop runs.
      if (parameterCount > 0)
      {
        dataRangeMappedTimestamps.AllocTimestampAndValues(sampleCount);

        // Get the mapped timestamps in the time range of the request
        if (autoFitDataRequest.AxisMappingInstance != null)
        {
          autoFitDataRequest.AxisMappingInstance.GetMappedTimestampsInRange(autoFitDataRequest.DataRange.Start, autoFitDataRequest.DataRange.End,
                 autoFitDataRequest.DataRange.SampleCount,
                 autoFitDataRequest.DesiredInterval,
                 autoFitDataRequest.Flags.HasBitFlag(DataRequestFlags.GetAllDataBeforeStartTimeStamp),
                 dataRangeMappedTimestamps);
        }
        else
        {
          // axis mapping instance is not know so use the default mapping instance
          // This is the default time mapping instance
          defaultXAxisMappingProvider.DefaultXAxisMappingInstance.GetMappedTimestampsInRange(autoFitDataRequest.DataRange.Start, autoFitDataRequest.DataRange.End,
                  autoFitDataRequest.DataRange.SampleCount,
                  autoFitDataRequest.DesiredInterval,
                  autoFitDataRequest.Flags.HasBitFlag(DataRequestFlags.GetAllDataBeforeStartTimeStamp),
                  dataRangeMappedTimestamps);
        }

        // Request data for the primary parameter
        ParameterValues primaryResult = this.RequestData(autoFitDataRequest, primaryCompositeSession.Key, dataRangeMappedTimestamps);

        // Add the primary result to the return values.
        result[primaryCompositeSession.Key] = new DataResult(primaryResult, autoFitDataRequest);
      }

      for (int i = 0; i < parameterCount; i++)
      {
        // Every non-primary key is processed; a key listed more than once is queried again, and
        // the last write wins.
        if (sessionIds[i] != primaryCompositeSession.Key)
        {
          CompositeSessionKey sessionKey = sessionIds[i];
          ICompositeSessionController secondarySession = sessionContainer.GetCompositeSession(sessionKey);
          // The session may no longer be found
          if (secondarySession == null)
            continue;
          // The primary's mapped timestamps are passed in as the reference timeline for the
          // projection.
          this.GetDataForSecondarySession(autoFitDataRequest, primaryCompositeSession, secondarySession, dataRangeMappedTimestamps, ref result);
        }
      }
    }

    private void HandleSessionServiceCompositeSessionUnloaded(object sender, CompositeSessionRemovedEventArgs e)
    {
      // Drops the cached timestamp buffer for the unloaded session.
      this.distanceTimestampsBufferManager.Remove(e.CompositeSessionKey);
    }

    /// <summary>
    /// Copies SampleCount timestamps from the request's cached set, starting at the request start;
    /// BinarySearch requires the cached timestamps to be sorted ascending.
    /// </summary>
    private void PopulateTimestampsForRequest(ITimestampCompositeDataRequest request, TimestampValuesBase timestamps, int length)
    {
      // Cache the result.
      TimestampValuesBase cached = request.MappedTimestamps;

      // FYI: Use the index matching the start date/time of the request, or the one after it. Otherwise
      // use index 0. NOTE: Start time will always be greater than zero for dragging purposes.
      int startIndex = 0;
      // A start of zero or less copies from index 0.
      if (request.DataRange.Start > 0)
      {
        // This is the index (or the complement of the index that would be used if the item was there).
        startIndex = Array.BinarySearch(cached.Timestamp, 0, cached.Timestamp.Length, request.DataRange.Start);

        if (startIndex < 0)
        {
          // The complement of a negative result is the index of the next larger timestamp, e.g.
          // cached [100,200,300,400] with start 250 gives ~2 (−3), which is complemented to 2, so
          // the copy begins at 300.
          startIndex = ~startIndex;
        }
      }

      // Copy the subset of the cached timestamps
      Array.Copy(cached.Timestamp, startIndex, timestamps.Timestamp, 0, request.DataRange.SampleCount);
    }

    /// <summary>
    /// Reads one session's values through that session's own adapter, returning null and logging an
    /// error when no adapter is registered for it.
    /// </summary>
    private ParameterValues RequestData(IAutoFitCompositeDataRequest request, CompositeSessionKey sessionIdentifier, TimestampValuesBase timestamps)
    {
      bool fallOnLap = request.Flags.HasBitFlag(DataRequestFlags.AllowFallOnLapForSingleTimeQuery);
      SampleMode sampleMode = request.SampleMode;

      if (!request.CompositeSessionParameterDataAccess.TryGetValue(sessionIdentifier, out ICompositePdaAdapter pdaAdapter))
      {
        logger.Error("Failed to find PDA for session: {0}  parameter: {1}", sessionIdentifier, request.ParameterSet.Identifier);
        return null;
      }
      // Locking the adapter serializes concurrent reads that go through the same adapter.
      lock (pdaAdapter)
      {
        // Min/max modes call the overload that takes no sample mode.
        if (sampleMode == SampleMode.MinMaxAggregate || sampleMode == SampleMode.MinMaxEnvelope)
        {
          return pdaAdapter.GetNextData(timestamps.Timestamp,
                                        fallOnLap);
        }
        return pdaAdapter.GetNextData(timestamps.Timestamp,
                                      sampleMode,
                                      fallOnLap);

      }
    }

    /// <summary>
    /// One call to the shared parameter data access fills values for all sessions; these are then
    /// wrapped as results for the requested keys.
    /// </summary>
    private void RequestData(ICompositeDataRequest request, CompositeSessionKey[] sessionIdentifiers,
                             TimestampValuesBase mappedTimestamps, ref IDictionary<CompositeSessionKey, IDataResult> results)
    {
      bool fallOnLap = request.Flags.HasBitFlag(DataRequestFlags.AllowFallOnLapForSingleTimeQuery);
      SampleMode sampleMode = request.SampleMode;

      // Get the parameter data
      Dictionary<CompositeSessionKey, ParameterValues> parameterValues = new Dictionary<CompositeSessionKey, ParameterValues>();

      ICompositeSessionContainerController sessionContainer = sessionService.CompositeSessionContainerControllers
        .FirstOrDefault(x => x.Key == request.CompositeSessionContainerKey);
      // Returns before querying anything, leaving results unchanged.
      if (sessionContainer == null) // could be that session closing and no longer found
        return;
      ICompositeSessionController primaryCompositeSession = sessionContainer.PrimaryCompositeSession;
      // Locks the shared parameter data access for the length of the query.
      lock (request.ParameterDataAccess)
      {
        if (sampleMode == SampleMode.MinMaxAggregate || sampleMode == SampleMode.MinMaxEnvelope)
        {
          request.ParameterDataAccess.GetNextData(mappedTimestamps.Timestamp,
                                                  fallOnLap,
                                                  ref parameterValues);
        }
        else
        {
          request.ParameterDataAccess.GetNextData(mappedTimestamps.Timestamp,
                                                  sampleMode,
                                                  fallOnLap,
                                                  ref parameterValues);
        }
      }

      // Convert results back to IDictionary<CompositeSessionKey, IDataResult>
      for (int i = 0; i < sessionIdentifiers.Length; i++)
      {
        CompositeSessionKey sessionIdentifier = sessionIdentifiers[i];
        // Keys that are missing from the query output, or mapped to null, produce no result.
        if (parameterValues.ContainsKey(sessionIdentifier))
        {
          ParameterValues v = parameterValues[sessionIdentifier];
          if (v != null)
          {
            // The primary's values keep the timestamps the query returned; every other session, or
            // every session when there is no primary, gets the mapped timestamps.
            if (primaryCompositeSession == null || sessionIdentifiers[i] != primaryCompositeSession.Key)
              v.AssignTimestamps(mappedTimestamps.Timestamp);
            results[sessionIdentifier] = new DataResult(v, request);
          }
        }
      }
    }
#endregion

        /// <summary>
        /// One run of primary timestamps that lie in a single primary lap, along with that lap's
        /// percentage duration difference from the compare lap, which stays 0 unless it is
        /// calculated.
        /// </summary>
        private class CompareLapSegment
        {
            public CompareLapSegment(ILap lap)
            {
                this.Lap = lap;
            }

            public ILap Lap { get; }

            public double PercentageDifferenceToCompareLap { get; set; }

            public ArraySegment<long> TimestampSegment { get; set; }
        }
    }
}
