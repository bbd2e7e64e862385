/*
 * Loads a recorder's live session into each composite session container it is mapped to, using a
 * strategy picked per mapping mode. Loads are triggered by recorder state changes and by workbook
 * session loads. A set of recorder ids whose session is already loaded keeps each recording from
 * being loaded twice. The set is cleared when a workbook model is processed, and an entry is
 * dropped when its recorder stops recording. Failures in reading the session summary or running a
 * strategy are logged and reported as false instead of thrown.
 */
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Core.Sessions;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Model;
using RENVINIX.Atlas.Api.Recorders;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Signals;

namespace RENVINIX.Atlas.Platform.Recorders
{
    internal sealed class LiveSessionLoadManager : ILiveSessionLoadManager
    {
        private readonly IRecordersMappingManager recordersMappingManager;
        private readonly ISessionQueryService sessionQueryService;
        private readonly ILiveSessionLoadStrategyFactory liveSessionLoadStrategyFactory;
        private readonly ILogger logger;
        private readonly IRecordersService recordersService;
        /// <summary>
        /// Used as a set of recorder instance ids, with key and value both the same id. It is
        /// concurrent so the signal handlers can use it without a lock.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, Guid> loadedSessionKeys = new ConcurrentDictionary<Guid, Guid>();
        
        public LiveSessionLoadManager(IRecordersMappingManager recordersMappingManager,
                                      ISessionQueryService sessionQueryService,
                                      ILiveSessionLoadStrategyFactory liveSessionLoadStrategyFactory,
                                      ILogger logger, 
                                      ISignalBus signalBus,
                                      IRecordersService recordersService)
        {
            this.recordersMappingManager = recordersMappingManager;
            this.sessionQueryService = sessionQueryService;
            this.liveSessionLoadStrategyFactory = liveSessionLoadStrategyFactory;
            this.logger = logger;
            this.recordersService = recordersService;
            
            // Subscriptions are made here, so the manager reacts to signals as soon as it is
            // constructed.
            signalBus.Subscribe<RecorderStateChanged>(HandleRecorderStateChanged);
            signalBus.Subscribe<WorkbookSessionsLoaded>(HandleWorkbookSessionsLoaded);
            signalBus.Subscribe<WorkbookModelProcessing>(HandleWorkbookModelProcessing);
        }

        public bool LoadLiveSession(string connectionString, SELNEVO.Core.SessionKey sessionKey, Guid recorderId)
        {
            var context = new DatabaseSessionLoadRequestContext(connectionString, null);

            var sessionSummary = GetSessionSummaryForRecorder(connectionString, sessionKey);
            if (sessionSummary == null)
            {
                return false;
            }

            // Sorting by container and then index keeps each container's mappings together, so the
            // loop can spot the first of each.
            var recorderMappingItems = recordersMappingManager
                .GetMappings(recorderId)
                .OrderBy(m => m.CompositeSessionContainerId)
                .ThenBy(m => m.Index)
                .ToList();

            if (!recorderMappingItems.Any())
            {
                return false;
            }

            // Starting from Empty marks the first item as first of its set, e.g. containers A, A,
            // B give true, false, true.
            var previousContainerId = CompositeSessionContainerIdentifier.Empty;
            foreach (var item in recorderMappingItems)
            {
                LoadLiveSession(sessionSummary, item, context, !item.CompositeSessionContainerId.Equals(previousContainerId));
                previousContainerId = item.CompositeSessionContainerId;
            }

            // Returns true once mappings exist and the summary loaded, even if a strategy call
            // failed, because the per-item results are not collected.
            return true;
        }

        public bool LoadLiveSession(RecorderMappingModel recorderMappingModel, IRecorder recorder, bool isFirstInstanceOfRecorderMappingInSet)
        {
            var connectionString = recorder.GetSQLRaceConnectionString();
            var context = new DatabaseSessionLoadRequestContext(connectionString, null);

            var sessionSummary = GetSessionSummaryForRecorder(connectionString, recorder.SessionKey);
            if (sessionSummary == null)
            {
                return false;
            }

            // Picks the mapping for this model's instance. If none matches, the private overload
            // logs the null item and returns false.
            var recorderMappingItem = recordersMappingManager
                .GetMappings(recorderMappingModel.RecorderId)
                .FirstOrDefault(m => m.InstanceIdentifier == recorderMappingModel.InstanceIdentifier);

            return LoadLiveSession(sessionSummary, recorderMappingItem, context, isFirstInstanceOfRecorderMappingInSet);
        }

        /// <summary>
        /// Returns null instead of throwing when the query fails, so callers see a plain false.
        /// </summary>
        private ISessionSummary GetSessionSummaryForRecorder(string connectionString, SELNEVO.Core.SessionKey sessionKey)
        {
            try
            {
                return sessionQueryService.LoadSessionSummary(connectionString, sessionKey);
            }
            catch (Exception e)
            {
                logger.Error("Error retrieving session summary", e);
                return null;
            }
        }

        /// <summary>
        /// Resolves a strategy from the mapping's mode and runs it, returning true only if it
        /// finished without throwing.
        /// </summary>
        private bool LoadLiveSession(ISessionSummary sessionSummary, IRecorderMappingItem recorderMappingModel, DatabaseSessionLoadRequestContext context, bool isFirstInstanceOfRecorderMappingInSet)
        {
            bool retVal = false;
            
            if (sessionSummary == null)
            {
                logger.Error($"Session cannot be loaded for recorder '{recorderMappingModel.RecorderId}' - containerId={recorderMappingModel.CompositeSessionContainerId} compositeSessionId={recorderMappingModel.CompositeSessionId} Mode=={recorderMappingModel.Mode}");
            }
            else if (recorderMappingModel == null)
            {
                logger.Error($"Session cannot be loaded for null recorder - connection string={context.ConnectionString}");
            }
            else
            {
                logger.Trace($"Load session for recorder '{recorderMappingModel.RecorderId}' - connection string={sessionSummary.ConnectionString} containerId={recorderMappingModel.CompositeSessionContainerId} compositeSessionId={recorderMappingModel.CompositeSessionId} Mode=={recorderMappingModel.Mode}");

                var loadStrategy = liveSessionLoadStrategyFactory.GetStrategy(recorderMappingModel.Mode);
                try
                {
                    loadStrategy.LoadLiveSession(sessionSummary, recorderMappingModel, context, isFirstInstanceOfRecorderMappingInSet);
                    retVal = true;
                }
                catch (Exception ex)
                {
                    logger.Error($"Session cannot be loaded {ex.Message}. Recorder '{recorderMappingModel.RecorderId}' - connection string={sessionSummary.ConnectionString} containerId={recorderMappingModel.CompositeSessionContainerId} compositeSessionId={recorderMappingModel.CompositeSessionId} Mode=={recorderMappingModel.Mode}", ex);
                }
            }

            return retVal;
        }

        private void HandleWorkbookModelProcessing(WorkbookModelProcessing obj)
        {
            // Clearing the set means the next workbook session load reloads every mapped recorder
            // that has a session key.
            loadedSessionKeys.Clear();
        }
        
        private void HandleRecorderStateChanged(RecorderStateChanged payload)
        {
            // A recorder that is not recording is dropped from the set, so its next recording is
            // loaded again.
            if (!payload.Recorder.IsRecording)
            {
                loadedSessionKeys.TryRemove(payload.Recorder.InstanceIdentifier, out _);
            }
            // Loads only in the Recorded or Recording states, with a non-empty session key, and
            // once per recorder until it is dropped. The id is stored only after a successful
            // load, so a failed load is tried again on the next state change.
            if (payload.RecorderState == RecorderState.Recorded || payload.RecorderState == RecorderState.Recording)
            {
                var sessionKey = payload.Recorder.SessionKey;

                if (sessionKey == SELNEVO.Core.SessionKey.Empty)
                {
                    return;
                }

                var connectionString = payload.Recorder.GetSQLRaceConnectionString();
                
                if (!loadedSessionKeys.ContainsKey(payload.Recorder.InstanceIdentifier) && LoadLiveSession(connectionString, sessionKey, payload.Recorder.InstanceIdentifier))
                {
                    loadedSessionKeys.TryAdd(payload.Recorder.InstanceIdentifier, payload.Recorder.InstanceIdentifier);
                }
            }
        }

        private void HandleWorkbookSessionsLoaded(WorkbookSessionsLoaded obj)
        {
            var recorders = recordersService.RecorderTypeControllers.SelectMany(c => c.Recorders).ToList();
            
            // One pass per mapped recorder id, because the load itself walks all of that
            // recorder's mappings.
            foreach (var recorderMapping in recordersMappingManager.GetMappings().DistinctBy(m => m.RecorderId))
            {
                foreach (var recorder in recorders.Where(r => r.InstanceIdentifier == recorderMapping.RecorderId))
                {
                    var sessionKey = recorder.SessionKey;

                    if (sessionKey == SELNEVO.Core.SessionKey.Empty)
                    {
                        continue;
                    }

                    var connectionString = recorder.GetSQLRaceConnectionString();

                    // Uses the same once-per-recorder guard as the state-change handler.
                    if (!loadedSessionKeys.ContainsKey(recorder.InstanceIdentifier) && LoadLiveSession(connectionString, sessionKey, recorder.InstanceIdentifier))
                    {
                        loadedSessionKeys.TryAdd(recorder.InstanceIdentifier, recorder.InstanceIdentifier);
                    }
                }
            }
        }
    }
}
