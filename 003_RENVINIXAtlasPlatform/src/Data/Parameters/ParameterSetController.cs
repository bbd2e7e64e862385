/*
 * Keeps one controller per compare-set session for a single parameter, in a list ordered like the
 * sessions, and passes each set-wide setting (range, point, sample count, colour, selection, axis
 * mapping) on to all of them. The list is never edited in place: every change builds a new list
 * under a lock and swaps the reference, so readers iterate a stable snapshot. Controllers join
 * through the two Add methods, which place them by session index, pick a primary and forward three
 * of their events; removal, clearing and disposal undo this. Data requests take their session,
 * sample mode and interpolation from the primary controller and go to the repository as one
 * composite request, skipped while paused, disposed or without an available primary.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.AxisMapping;
using RENVINIX.Atlas.Api.Core;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Data;
using RENVINIX.Atlas.Api.Data.Parameters;
using RENVINIX.Atlas.Api.Data.Request;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Model;
using RENVINIX.Atlas.Platform.Data.Request;
using RENVINIX.Atlas.Platform.Interfaces.Data;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Platform.Data.Parameters
{
    /// <summary>
    /// One parameter shown across a compare set: holds a parameter controller per composite
    /// session, in session order, and asks for their data in one composite request.
    /// </summary>
    internal sealed class ParameterSetController : IParameterSetController
    {
        private readonly IDataRangeFactory dataRangeFactory;
        private readonly ILogger logger;
        private readonly IParameterColorProvider parameterColorProvider;
        private readonly IParameterDataRepository parameterDataRepository;
        private readonly IScopeIdentity parentScopeIdentity;
        private readonly ISignalBus signalBus;
        /// <summary>
        /// Guards only reading and swapping the controller list reference; in this class a list is
        /// never changed after it is published, so holding the lock while iterating is not needed.
        /// </summary>
        private readonly object controllersLock = new object();

        /// <summary>
        /// Starts empty rather than null, so every reader can take Count, Any or FirstOrDefault
        /// without a null check.
        /// </summary>
        private IReadOnlyList<IParameterController> parameterControllers = Array.Empty<IParameterController>();
        private IXAxisMappingInstance axisMappingInstance;
        /// <summary>
        /// Used only as the desired interval of full data requests; unlike the settings below, it
        /// is not passed on to the controllers.
        /// </summary>
        private double axisInterval;
        private AtlasColor color;
        /// <summary>
        /// Start, end, point and sample count are kept here as well as on the controllers, so
        /// AddController can give a controller that joins later the same values the others already
        /// hold.
        /// </summary>
        private long end;
        private bool isDisposed;
        private bool isSelected;
        private ParameterSetModel model;
        /// <summary>
        /// Depth of nested PauseDataRetrieval calls; CanRequestData lets requests through only
        /// while it is zero or less.
        /// </summary>
        private int pauseCount;
        private long point;
        private int sampleCount;
        private long start;

        public ParameterSetController(
            string identifier,
            string name,
            string applicationName,
            ILogger logger,
            IDataRangeFactory dataRangeFactory,
            IParameterDataRepository parameterDataRepository,
            IInvalidateThrottleFactory invalidateThrottleFactory,
            IScopeIdentity parentScopeIdentity,
            ISignalBus signalBus,
            IParameterColorProvider parameterColorProvider,
            AtlasColor defaultColor,
            ParameterSetModel parameterSetModel,
            bool showInBrowser,
            bool requiresColor)
        {
            Identifier = identifier;
            Name = name;
            ApplicationName = applicationName;
            this.logger = logger;
            this.dataRangeFactory = dataRangeFactory;
            this.parameterDataRepository = parameterDataRepository;
            this.parentScopeIdentity = parentScopeIdentity;
            this.signalBus = signalBus;
            this.parameterColorProvider = parameterColorProvider;
            ShowInBrowser = showInBrowser;
            // A new identity for each instance, unlike Identifier; AddController stores it in
            // every added controller as its parent identity.
            InstanceIdentifier = Guid.NewGuid();

            // Without a saved model, one is built from the set's own identity, so IsMapped starts
            // false.
            model = parameterSetModel ?? new ParameterSetModel
            {
                Identifier = identifier,
                Name = name,
                ApplicationName = applicationName
            };

            // A set that needs a colour and was given none draws the next one from the provider;
            // a colour passed in was already taken by the caller.
            var unset = defaultColor == default(AtlasColor) || defaultColor == AtlasColor.Default;
            // With requiresColor true and Default passed, a fresh colour is taken from the
            // provider; with requiresColor false, or with no provider, the passed colour is kept
            // even when it is Default.
            color = requiresColor && unset && parameterColorProvider != null ? parameterColorProvider.TakeNextColor() : defaultColor;
            // The model holds the starting colour from construction on, through
            // SetValueWithoutNotify rather than the SetValue call the Color setter makes.
            model.SetValueWithoutNotify(nameof(Color), color);
        }

        #region Events

        public event EventHandler<ValueChangedEventArgs<bool>> IsSelectedChanged;
        public event EventHandler<ParameterControllerEventArgs> ParameterControllerAdded;
        public event EventHandler<ParameterControllerEventArgs> ParameterControllerCleared;
        public event EventHandler<ParameterControllerEventArgs> ParameterControllerClearing;
        public event EventHandler<ParameterControllerEventArgs> ParameterControllerRemoved;
        public event EventHandler<ParameterControllerEventArgs> ParameterControllerRemoving;
        public event EventHandler<ParameterControllerEventArgs> ParameterControllerUnderlyingDataSourceChanged;
        public event EventHandler<AsyncCompletedEventArgs> RefreshCompleted;
        public event EventHandler<AsyncCompletedEventArgs> RefreshSampleDataCompleted;
        public event EventHandler<ParameterControllerEventArgs> WeightedStatisticsChanged;
        public event EventHandler<ParameterControllerEventArgs> IsDifferenceChanged;

        #endregion

        #region Properties

        public string ApplicationName { get; }

        /// <summary>
        /// False for an empty set, since Any over no controllers is false.
        /// </summary>
        public bool AreAnyUnderlyingParametersAvailable => ParameterControllers.Any(p => p.IsUnderlyingParameterAvailable);

        public bool AreUnderlyingParametersAvailable
        {
            get
            {
                var controllers = ParameterControllers;
                // The Count check is needed because All over an empty list is true; without it, a
                // set with no controllers would report its parameters as available.
                return controllers.Count > 0 && controllers.All(p => p.IsUnderlyingParameterAvailable);
            }
        }

        /// <summary>
        /// Builds a new list on each call, in session order, from the snapshot taken at that
        /// moment.
        /// </summary>
        public IList<IParameterController> AvailableParameterControllers => ParameterControllers.Where(p => p.IsAvailable).ToList();

        public double AxisInterval
        {
            get => axisInterval;
            set => axisInterval = value;
        }

        /// <summary>
        /// Pushed to every current controller; controllers added later get the stored value in
        /// AddController.
        /// </summary>
        public IXAxisMappingInstance AxisMappingInstance
        {
            get => axisMappingInstance;
            set
            {
                axisMappingInstance = value;
                foreach (var parameterController in ParameterControllers)
                {
                    parameterController.AxisMappingInstance = value;
                }
            }
        }

        public AtlasColor Color
        {
            get => color;
            set
            {
                // Setting the same colour returns before the model write and before the
                // controllers are touched.
                if (color == value)
                {
                    return;
                }

                color = value;
                model.SetValue(nameof(Color), value);
                foreach (var parameterController in ParameterControllers)
                {
                    parameterController.Color = value;
                }
            }
        }

        /// <summary>
        /// Falls back to the set's own name while it has no controllers.
        /// </summary>
        public string DisplayName => Primary?.DisplayName ?? Name;

        public long End
        {
            get => end;
            set
            {
                end = value;
                foreach (var parameterController in ParameterControllers)
                {
                    parameterController.End = value;
                }
            }
        }

        /// <summary>
        /// Null when no controller is available.
        /// </summary>
        public IParameterController FirstAvailableParameterController => ParameterControllers.FirstOrDefault(p => p.IsAvailable);

        public string Identifier { get; }

        public Guid InstanceIdentifier { get; }

        public bool IsAtLeastOneParameterAvailable => ParameterControllers.Any(p => p.IsAvailable);

        /// <summary>
        /// Data is asked for through the primary controller, so the set is available when the
        /// primary is.
        /// </summary>
        public bool IsAvailable => !isDisposed && Primary is { IsAvailable: true };

        public bool IsBackgroundParameter { get; set; }

        /// <summary>
        /// A mapped set shows another parameter than the one it was created for: its model names
        /// the parameter looked up in the sessions.
        /// </summary>
        public bool IsMapped => !string.IsNullOrEmpty(model?.Identifier) && !string.Equals(model.Identifier, Identifier, StringComparison.Ordinal);

        public bool IsSelected
        {
            get => isSelected;
            // A value equal to the current one returns early, so IsSelectedChanged fires only on a
            // real change, after every controller has been updated.
            set
            {
                if (isSelected == value)
                {
                    return;
                }

                var oldValue = isSelected;
                isSelected = value;
                foreach (var parameterController in ParameterControllers)
                {
                    parameterController.IsSelected = value;
                }

                IsSelectedChanged?.Invoke(this, new ValueChangedEventArgs<bool>(oldValue, value));
            }
        }

        /// <summary>
        /// Assigning null is ignored, so the model is never null once constructed; the Color setter
        /// and AddParameterController write to it without a check.
        /// </summary>
        public ParameterSetModel Model
        {
            get => model;
            set => model = value ?? model;
        }

        public string Name { get; }

        public IReadOnlyList<IParameterController> ParameterControllers
        {
            get
            {
                // Returns the current snapshot; two reads can return different lists if a
                // controller is added or removed in between, so methods take it once into a local
                // when they need a consistent view.
                lock (controllersLock)
                {
                    return parameterControllers;
                }
            }
        }

        public long Point
        {
            get => point;
            set
            {
                point = value;
                foreach (var parameterController in ParameterControllers)
                {
                    parameterController.Point = value;
                }
            }
        }

        /// <summary>
        /// The first controller flagged as primary; if none is flagged, the first in session order;
        /// null when the set is empty.
        /// </summary>
        public IParameterController Primary
        {
            get
            {
                var controllers = ParameterControllers;
                return controllers.FirstOrDefault(p => p.IsPrimary) ?? (controllers.Count > 0 ? controllers[0] : null);
            }
        }

        public int SampleCount
        {
            get => sampleCount;
            set
            {
                sampleCount = value;
                foreach (var parameterController in ParameterControllers)
                {
                    parameterController.SampleCount = value;
                }
            }
        }

        public bool ShowInBrowser { get; }

        public long Start
        {
            get => start;
            set
            {
                start = value;
                foreach (var parameterController in ParameterControllers)
                {
                    parameterController.Start = value;
                }
            }
        }

        #endregion

        #region Controllers

        /// <summary>
        /// A null controller is ignored; a model is added to the set's model only once, because of
        /// the Contains check.
        /// </summary>
        public void AddParameterController(IParameterController parameterController, IReadOnlyList<ICompositeSessionController> compositeSessionControllers)
        {
            if (parameterController == null)
            {
                return;
            }

            // A new controller brings its own model, which the set's model then holds for saving.
            if (parameterController.Model != null && !model.Parameters.Contains(parameterController.Model))
            {
                model.Parameters.Add(parameterController.Model);
            }

            AddController(parameterController, compositeSessionControllers);
        }

        /// <summary>
        /// Same as AddParameterController, except that the controller's model is not added to the
        /// set's model.
        /// </summary>
        public void AddParameterControllerFromModel(IParameterController parameterController, IReadOnlyList<ICompositeSessionController> compositeSessionControllers)
        {
            if (parameterController == null)
            {
                return;
            }

            AddController(parameterController, compositeSessionControllers);
        }

        /// <summary>
        /// With three controllers: three with an underlying parameter give Synchronized, one or two
        /// give Partial, none gives None, and an empty set also gives None.
        /// </summary>
        public ParameterSynchronizationType CheckCurrentParameterSynchronization()
        {
            var controllers = ParameterControllers;
            var synchronised = controllers.Count(p => p.IsUnderlyingParameterAvailable);
            if (controllers.Count > 0 && synchronised == controllers.Count)
            {
                return ParameterSynchronizationType.Synchronized;
            }

            return synchronised > 0 ? ParameterSynchronizationType.Partial : ParameterSynchronizationType.None;
        }

        /// <summary>
        /// Full when the parameter is the one the set shows (identifier and application), partial
        /// when only its name matches, so it can stand in for an unresolved one.
        /// </summary>
        public ParameterSynchronizationType CheckParameterSynchronization(IParameter parameter)
        {
            if (parameter == null)
            {
                return ParameterSynchronizationType.None;
            }

            // A mapped set matches on the identifier its model names, not on the one it was
            // created with.
            var identifier = IsMapped ? model.Identifier : Identifier;
            // An empty application name accepts any application: identifier "X" with no
            // application name matches parameter "X" of any application, while a set with an
            // application name needs both to match.
            if (string.Equals(parameter.Identifier, identifier, StringComparison.Ordinal) &&
                (string.IsNullOrEmpty(ApplicationName) || string.Equals(parameter.ApplicationName, ApplicationName, StringComparison.Ordinal)))
            {
                return ParameterSynchronizationType.Full;
            }

            return string.Equals(parameter.Name, Name, StringComparison.Ordinal)
                ? ParameterSynchronizationType.Partial
                : ParameterSynchronizationType.None;
        }

        /// <summary>
        /// An unknown instance identifier is ignored; a found controller stays in the set and only
        /// loses its underlying parameter.
        /// </summary>
        public void ClearUnderlyingParameterFromParameterController(Guid instanceIdentifier)
        {
            var parameterController = ParameterControllers.FirstOrDefault(p => p.InstanceIdentifier == instanceIdentifier);
            if (parameterController != null)
            {
                ClearController(parameterController);
            }
        }

        public void ClearUnderlyingParameterFromParameterControllerForSession(CompositeSessionKey compositeSessionKey)
        {
            // Materialised before clearing, so the Clearing and Cleared handlers run over a fixed
            // set of controllers.
            foreach (var parameterController in ParameterControllers.Where(p => p.CompositeSessionKey == compositeSessionKey).ToList())
            {
                ClearController(parameterController);
            }
        }

        /// <summary>
        /// Empties the list under the lock, then unsubscribes and disposes the old controllers
        /// outside it. No Removing or Removed events are raised, the colour is kept, and the set is
        /// not marked disposed, so it can take new controllers afterwards.
        /// </summary>
        public void DisposeParameters()
        {
            IReadOnlyList<IParameterController> controllers;
            lock (controllersLock)
            {
                controllers = parameterControllers;
                parameterControllers = Array.Empty<IParameterController>();
            }

            foreach (var parameterController in controllers)
            {
                Unsubscribe(parameterController);
                parameterController.Dispose();
            }
        }

        public string GetAvailableParameterIdentifierList()
        {
            // Serves as the cache key of the container data access, so it lists the data access
            // identifiers of the available controllers in session order.
            return string.Join(",", AvailableParameterControllers.Select(p => p.DataAccessIdentifier));
        }

        /// <summary>
        /// Index in session order, or -1 when no controller belongs to the session.
        /// </summary>
        public int GetParameterControllerIndexForSession(CompositeSessionKey compositeSessionKey)
        {
            var controllers = ParameterControllers;
            for (var i = 0; i < controllers.Count; i++)
            {
                if (controllers[i].CompositeSessionKey == compositeSessionKey)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// A colour that is unset is not released, so the provider never gets back a colour the set
        /// never took.
        /// </summary>
        public void RemoveColor()
        {
            if (color == AtlasColor.Default || color == default(AtlasColor))
            {
                return;
            }

            parameterColorProvider?.ReleaseColor(color);
            // Goes through the setter, so the model and every controller are reset to Default too.
            Color = AtlasColor.Default;
        }

        /// <summary>
        /// An unknown instance identifier is ignored. Removing fires while the controller is still
        /// in the list; Removed fires after it has left the list but before it is disposed, so
        /// handlers of either event can still use it.
        /// </summary>
        public void RemoveParameterController(Guid instanceIdentifier)
        {
            var parameterController = ParameterControllers.FirstOrDefault(p => p.InstanceIdentifier == instanceIdentifier);
            if (parameterController == null)
            {
                return;
            }

            var args = new ParameterControllerEventArgs(parameterController, this);
            ParameterControllerRemoving?.Invoke(this, args);

            var wasPrimary = parameterController.IsPrimary;
            lock (controllersLock)
            {
                parameterControllers = parameterControllers.Where(p => p.InstanceIdentifier != instanceIdentifier).ToList();
            }

            Unsubscribe(parameterController);
            // When the primary leaves, the first remaining controller in session order becomes
            // primary, so data requests keep a source.
            if (wasPrimary && ParameterControllers.Count > 0)
            {
                ParameterControllers[0].IsPrimary = true;
            }

            ParameterControllerRemoved?.Invoke(this, args);
            parameterController.Dispose();
        }

        /// <summary>
        /// Returns false for a null parameter, when no controller fits, when synchronising throws,
        /// or when the controller still has no underlying parameter afterwards; in that last case
        /// the out value still holds the controller that was tried.
        /// </summary>
        public bool TrySynchroniseParameter(IParameter parameter, out IParameterController parameterController)
        {
            parameterController = null;
            if (parameter == null)
            {
                return false;
            }

            var controllers = ParameterControllers;
            // The controller of the parameter's own session, else the first one still without an
            // underlying parameter.
            parameterController = controllers.FirstOrDefault(p => parameter.CompositeSessionKey != default && p.CompositeSessionKey == parameter.CompositeSessionKey)
                ?? controllers.FirstOrDefault(p => !p.IsUnderlyingParameterAvailable);
            if (parameterController == null)
            {
                return false;
            }

            try
            {
                // Passes the set's colour, so the synchronised controller draws in the same colour
                // as the rest of the set.
                parameterController.SynchroniseParameter(parameter, color);
            }
            catch (Exception ex)
            {
                logger.Error($"Unable to synchronise parameter {parameter.Identifier} into set {Identifier}", ex);
                parameterController = null;
                return false;
            }

            return parameterController.IsUnderlyingParameterAvailable;
        }

        #endregion

        #region Data requests

        public void PauseDataRetrieval()
        {
            // Each pause needs its own resume: two pauses followed by one resume still block
            // requests.
            System.Threading.Interlocked.Increment(ref pauseCount);
            foreach (var parameterController in ParameterControllers)
            {
                parameterController.PauseDataRetrieval();
            }
        }

        /// <summary>
        /// When no request can be made, the passed identifier comes back unchanged, which is
        /// Guid.Empty if none was given; otherwise the identifier of the request that was sent.
        /// </summary>
        public Guid Refresh(CompositeSessionContainerKey containerSessionKey, bool isLive, DataRequestFlags flags = DataRequestFlags.None, Guid requestId = default)
        {
            if (!CanRequestData())
            {
                return requestId;
            }

            // Failures here are only logged; no completion event is raised for this call.
            var request = CreateCompositeDataRequest(containerSessionKey, isLive, flags, requestId, (ex, state) => LogFailure(ex), null);
            request.DataRange = CreateRange(Start, End, SampleCount);
            parameterDataRepository.LoadCompositeData(request);
            return request.DataRequestId;
        }

        /// <summary>
        /// RefreshCompleted is raised in either path: at once with no error when the request is
        /// skipped, or through OnRefreshCompleted when the repository finishes.
        /// </summary>
        public void RefreshAsync(CompositeSessionContainerKey containerSessionKey, bool isLive, DataRequestFlags flags, object taskId)
        {
            if (!CanRequestData())
            {
                RefreshCompleted?.Invoke(this, new AsyncCompletedEventArgs(null, false, taskId));
                return;
            }

            var request = CreateCompositeDataRequest(containerSessionKey, isLive, flags, default, OnRefreshCompleted, taskId);
            request.DataRange = CreateRange(Start, End, SampleCount);
            parameterDataRepository.LoadCompositeData(request);
        }

        /// <summary>
        /// Uses the given range and count instead of the set's own, adds the partial flag, and uses
        /// taskId as both the request identifier and the completion state.
        /// </summary>
        public void RefreshPartialAsync(long start, long end, int sampleCount, int sampleToAdvance, CompositeSessionContainerKey containerSessionKey, bool isLive, DataRequestFlags flags, Guid taskId)
        {
            if (!CanRequestData())
            {
                RefreshCompleted?.Invoke(this, new AsyncCompletedEventArgs(null, false, taskId));
                return;
            }

            var request = CreateCompositeDataRequest(containerSessionKey, isLive, flags | DataRequestFlags.PartialRequest, taskId, OnRefreshCompleted, taskId);
            request.DataRange = CreateRange(start, end, sampleCount);
            request.PartialSampleToAdvance = sampleToAdvance;
            parameterDataRepository.LoadCompositeData(request);
        }

        /// <summary>
        /// Returns Guid.Empty when no request can be made, which callers can tell apart from a real
        /// request identifier.
        /// </summary>
        public Guid RefreshSampleData(CompositeSessionContainerKey containerSessionKey, bool isLive, DataRequestFlags flags)
        {
            if (!CanRequestData())
            {
                return Guid.Empty;
            }

            var request = CreateCompositeSampleDataRequest(containerSessionKey, isLive, flags, (ex, state) => LogFailure(ex), null, false);
            parameterDataRepository.LoadCompositeSampleData(request);
            return request.DataRequestId;
        }

        public void RefreshSampleDataAsync(CompositeSessionContainerKey containerSessionKey, bool isLive, DataRequestFlags flags, object taskId, bool useRelativeTimes = false)
        {
            if (!CanRequestData())
            {
                RefreshSampleDataCompleted?.Invoke(this, new AsyncCompletedEventArgs(null, false, taskId));
                return;
            }

            var request = CreateCompositeSampleDataRequest(containerSessionKey, isLive, flags, OnRefreshSampleDataCompleted, taskId, useRelativeTimes);
            parameterDataRepository.LoadCompositeSampleData(request);
        }

        public void ResumeDataRetrieval()
        {
            // Keeps an extra resume from leaving the counter negative: from 0, one resume gives
            // -1, which is reset to 0, so a single later pause still blocks. Without the reset,
            // that pause would only bring the counter back to 0.
            if (System.Threading.Interlocked.Decrement(ref pauseCount) < 0)
            {
                System.Threading.Interlocked.Exchange(ref pauseCount, 0);
            }

            foreach (var parameterController in ParameterControllers)
            {
                parameterController.ResumeDataRetrieval();
            }
        }

        #endregion

        /// <summary>
        /// Safe to call twice. The flag is set before the controllers are disposed, so IsAvailable
        /// and CanRequestData are already false while that happens; the set's colour is not
        /// released here.
        /// </summary>
        public void Dispose()
        {
            if (isDisposed)
            {
                return;
            }

            isDisposed = true;
            DisposeParameters();
        }

        #region Private methods

        /// <summary>
        /// A controller whose instance identifier is already in the set is ignored, so adding it
        /// twice has no effect.
        /// </summary>
        private void AddController(IParameterController parameterController, IReadOnlyList<ICompositeSessionController> compositeSessionControllers)
        {
            if (ParameterControllers.Any(p => p.InstanceIdentifier == parameterController.InstanceIdentifier))
            {
                return;
            }

            // Copies the set's current state into the newcomer before it becomes visible in the
            // list.
            parameterController.ParentInstanceIdentifier = InstanceIdentifier;
            parameterController.Start = start;
            parameterController.End = end;
            parameterController.Point = point;
            parameterController.SampleCount = sampleCount;
            parameterController.AxisMappingInstance = axisMappingInstance;

            // A controller without a session of its own goes to the first session of the compare
            // set that has none yet.
            if (parameterController.CompositeSessionKey == default && compositeSessionControllers != null)
            {
                // With sessions S1, S2 and S3 and controllers already on S1 and S3, a controller
                // without a key gets S2. If every session is taken, its key stays default and it
                // is appended at the end.
                var freeSession = compositeSessionControllers.FirstOrDefault(s => ParameterControllers.All(p => p.CompositeSessionKey != s.Key));
                if (freeSession != null)
                {
                    parameterController.CompositeSessionKey = freeSession.Key;
                }
            }

            // Inserts into a copy and then publishes it, so readers never see a half-built list.
            lock (controllersLock)
            {
                var controllers = parameterControllers.ToList();
                controllers.Insert(GetSessionOrderIndex(controllers, parameterController, compositeSessionControllers), parameterController);
                parameterControllers = controllers;
            }

            // The first controller to join a set without a primary becomes primary.
            if (!ParameterControllers.Any(p => p.IsPrimary))
            {
                parameterController.IsPrimary = true;
            }

            // Subscribing happens after insertion, so handlers of ParameterControllerAdded already
            // find the controller in ParameterControllers.
            Subscribe(parameterController);
            ParameterControllerAdded?.Invoke(this, new ParameterControllerEventArgs(parameterController, this));
        }

        /// <summary>
        /// Also ensures Primary is not null, because IsAvailable needs an available primary; the
        /// Create methods below rely on this.
        /// </summary>
        private bool CanRequestData() => !isDisposed && pauseCount <= 0 && IsAvailable;

        private void ClearController(IParameterController parameterController)
        {
            var args = new ParameterControllerEventArgs(parameterController, this);
            ParameterControllerClearing?.Invoke(this, args);
            parameterController.ClearParameter();
            ParameterControllerCleared?.Invoke(this, args);
        }

        /// <summary>
        /// Takes the session, controller and sample mode from the primary, and adds the
        /// interpolation flag when the primary interpolates between samples.
        /// </summary>
        private CompositeDataRequest CreateCompositeDataRequest(CompositeSessionContainerKey containerSessionKey, bool isLive, DataRequestFlags flags, Guid requestId, Action<Exception, object> onCompleted, object taskId)
        {
            var primary = Primary;
            if (primary.InterpolateBetweenSamples)
            {
                flags |= DataRequestFlags.InterpolateBetweenSamples;
            }

            // A default request identifier is replaced by a new Guid, so every request sent has a
            // distinct identifier unless the caller supplies one.
            return new CompositeDataRequest(requestId == default ? Guid.NewGuid() : requestId, containerSessionKey, isLive, onCompleted, taskId)
            {
                AxisMappingInstance = axisMappingInstance,
                CompositeSessionKey = primary.CompositeSessionKey,
                DesiredInterval = axisInterval,
                Flags = flags,
                ParameterInstance = primary,
                ParameterSet = this,
                SampleMode = primary.SampleMode
            };
        }

        /// <summary>
        /// Covers the set's whole Start to End range with no sample count and reads forward, unlike
        /// the full request, which carries the set's sample count.
        /// </summary>
        private CompositeSampleDataRequest CreateCompositeSampleDataRequest(CompositeSessionContainerKey containerSessionKey, bool isLive, DataRequestFlags flags, Action<Exception, object> onCompleted, object taskId, bool useRelativeTimes)
        {
            var primary = Primary;
            return new CompositeSampleDataRequest(Guid.NewGuid(), containerSessionKey, isLive, onCompleted, taskId)
            {
                AxisMappingInstance = axisMappingInstance,
                CompositeSessionKey = primary.CompositeSessionKey,
                DataRange = dataRangeFactory.Create(Start, End),
                Flags = flags,
                ParameterInstance = primary,
                ParameterSet = this,
                SampleCount = null,
                SampleDirection = SampleDirection.Next,
                UseRelativeTimes = useRelativeTimes
            };
        }

        /// <summary>
        /// A count of zero or less leaves the sample count as the factory set it.
        /// </summary>
        private IDataRange CreateRange(long rangeStart, long rangeEnd, int count)
        {
            var range = dataRangeFactory.Create(rangeStart, rangeEnd);
            if (count > 0)
            {
                range.SampleCount = count;
            }

            return range;
        }

        /// <summary>
        /// With sessions A, B and C at indices 0, 1 and 2 and controllers [A, C], a new controller
        /// on B gets index 1 and lands before C. A controller whose session is unknown or unset is
        /// appended at the end, and existing controllers with index -1 never count as later.
        /// </summary>
        private static int GetSessionOrderIndex(List<IParameterController> controllers, IParameterController parameterController, IReadOnlyList<ICompositeSessionController> compositeSessionControllers)
        {
            if (compositeSessionControllers == null)
            {
                return controllers.Count;
            }

            var sessionIndex = IndexOfSession(compositeSessionControllers, parameterController.CompositeSessionKey);
            if (sessionIndex < 0)
            {
                return controllers.Count;
            }

            // Before the first controller whose session comes later in the compare set.
            for (var i = 0; i < controllers.Count; i++)
            {
                var otherIndex = IndexOfSession(compositeSessionControllers, controllers[i].CompositeSessionKey);
                if (otherIndex > sessionIndex)
                {
                    return i;
                }
            }

            return controllers.Count;
        }

        /// <summary>
        /// The forwarding handlers re-raise a controller's event as a set event, with the
        /// controller taken from the sender.
        /// </summary>
        private void HandleParameterControllerIsDifferenceChanged(object sender, ValueChangedEventArgs<bool> e)
        {
            IsDifferenceChanged?.Invoke(this, new ParameterControllerEventArgs((IParameterController)sender, this));
        }

        private void HandleParameterControllerUnderlyingDataSourceChanged(object sender, EventArgs e)
        {
            ParameterControllerUnderlyingDataSourceChanged?.Invoke(this, new ParameterControllerEventArgs((IParameterController)sender, this));
        }

        private void HandleParameterControllerWeightedStatisticsChanged(object sender, ValueChangedEventArgs<bool> e)
        {
            WeightedStatisticsChanged?.Invoke(this, new ParameterControllerEventArgs((IParameterController)sender, this));
        }

        private static int IndexOfSession(IReadOnlyList<ICompositeSessionController> compositeSessionControllers, CompositeSessionKey key)
        {
            // A default key is treated as no session, so such a controller is placed at the end of
            // the list.
            if (key == default)
            {
                return -1;
            }

            for (var i = 0; i < compositeSessionControllers.Count; i++)
            {
                if (compositeSessionControllers[i].Key == key)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Completion callbacks pass a null exception on success, so one callback can serve both
        /// outcomes and log only failures.
        /// </summary>
        private void LogFailure(Exception ex)
        {
            if (ex != null)
            {
                logger.Error($"Data request for parameter set {Identifier} failed", ex);
            }
        }

        /// <summary>
        /// Raised for success and failure alike, with the exception, if any, as the error of the
        /// event arguments.
        /// </summary>
        private void OnRefreshCompleted(Exception ex, object taskId)
        {
            LogFailure(ex);
            RefreshCompleted?.Invoke(this, new AsyncCompletedEventArgs(ex, false, taskId));
        }

        private void OnRefreshSampleDataCompleted(Exception ex, object taskId)
        {
            LogFailure(ex);
            RefreshSampleDataCompleted?.Invoke(this, new AsyncCompletedEventArgs(ex, false, taskId));
        }

        /// <summary>
        /// Must be paired with Unsubscribe, which removes the same instance handlers before a
        /// controller is removed or disposed.
        /// </summary>
        private void Subscribe(IParameterController parameterController)
        {
            parameterController.UnderlyingDataSourceChanged += HandleParameterControllerUnderlyingDataSourceChanged;
            parameterController.WeightedStatisticsChanged += HandleParameterControllerWeightedStatisticsChanged;
            parameterController.IsDifferenceChanged += HandleParameterControllerIsDifferenceChanged;
        }

        private void Unsubscribe(IParameterController parameterController)
        {
            parameterController.UnderlyingDataSourceChanged -= HandleParameterControllerUnderlyingDataSourceChanged;
            parameterController.WeightedStatisticsChanged -= HandleParameterControllerWeightedStatisticsChanged;
            parameterController.IsDifferenceChanged -= HandleParameterControllerIsDifferenceChanged;
        }

        #endregion
    }
}
