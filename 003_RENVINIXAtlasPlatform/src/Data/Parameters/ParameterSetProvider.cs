/*
 * Keeps the ordered set of parameter set controllers for one display scope, where each set holds
 * one parameter controller per composite session of the attached session container. Added
 * parameters and saved models pass initialisation, permission and count checks. They are then
 * registered in an instance-keyed dictionary, the copy-on-write controller list and the display's
 * model list, and the list and model changes are made under one lock. Events from the session
 * container and the compare-mode setting drive resynchronisation, which reuses, creates or
 * replaces each set's per-session controllers. Refresh calls copy range and axis settings into
 * each set, and linked-parameter refreshes build batch requests for the data repository and report
 * completion through task-id-checked events. Initialise must run before most public calls, which
 * throw otherwise.
 */
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.AxisMapping;
using RENVINIX.Atlas.Api.Configuration;
using RENVINIX.Atlas.Api.Core;
using RENVINIX.Atlas.Api.Core.Sessions;
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Data;
using RENVINIX.Atlas.Api.Data.Parameters;
using RENVINIX.Atlas.Api.Data.Request;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Diagnostics;
using RENVINIX.Atlas.Api.Extensions;
using RENVINIX.Atlas.Api.Model;
using RENVINIX.Atlas.Api.Status;
using RENVINIX.Atlas.Platform.Configuration;
using RENVINIX.Atlas.Platform.Data.Request;
using RENVINIX.Atlas.Platform.Diagnostics;
using RENVINIX.Atlas.Platform.Interfaces.Data;
using RENVINIX.Atlas.Platform.Interfaces.Data.Parameters;
using RENVINIX.Atlas.Platform.Interfaces.Data.Request;
using RENVINIX.Atlas.Platform.Properties;
using SELNEVO.Core;
using NLog;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reactive.Disposables;
using ILogger = RENVINIX.Atlas.Api.Core.Diagnostics.ILogger;

namespace RENVINIX.Atlas.Platform.Data.Parameters
{
	/// <summary>
	/// Inherits disposal and change notification from NotifyingDisposableBase. Managed cleanup runs
	/// in OnDisposeManagedResources, which disposes every set, clears the links and detaches from
	/// the session service and the container.
	/// </summary>
	[DebuggerDisplay("ParameterSetProvider: {this.ScopeIdentity.Identity}")]
	internal class ParameterSetProvider : NotifyingDisposableBase, IParameterSetProvider
	{
		#region Fields
		private readonly ILogger logger;
		private readonly IAtlasMetrics metrics;
		private readonly IModelController modelController;
		private readonly IConfigurationService configurationService;
		private readonly IParameterColorProvider parameterColorProvider;
		private readonly IParameterControllerFactory parameterControllerFactory;
		private readonly IParameterDataRepository parameterDataRepository;
		private readonly IParameterSetControllerFactory parameterSetControllerFactory;
		/// <summary>
		/// Registration index keyed by each set's InstanceIdentifier. TryAdd here is what rejects a
		/// set registered twice, and IsEmpty reads this dictionary rather than the list, so both
		/// must change together when sets come and go.
		/// </summary>
		private readonly ConcurrentDictionary<System.Guid, IParameterSetController> parameterSetControllersByInstanceIdentifier;
		private readonly ISessionService sessionService;
		private readonly ISignalBus signalBus;
		/// <summary>
		/// Guards the parameterSetControllers reference and the Display.ParameterSets changes made
		/// alongside it. Writers build a new list and swap the reference, so a reader holding an
		/// earlier list keeps a stable snapshot.
		/// </summary>
		private readonly object parameterSetControllersLock = new object();
		/// <summary>
		/// Task ids of linked-data refreshes that were dispatched but have not completed. An id is
		/// added before the batch goes to the repository and removed in the completion callback.
		/// Adding an id that is already present throws, and completing an unknown id throws.
		/// </summary>
		private readonly HashSet<object> refreshLinkedParameterDataAsyncTaskIds = new HashSet<object>();
		private readonly object refreshLinkedParameterDataAsyncTaskIdsLock = new object();
		/// <summary>
		/// The same bookkeeping for sample-data refreshes, kept apart from the linked-data ids, so
		/// one id may be in flight on both paths at once.
		/// </summary>
		private readonly HashSet<object> refreshLinkedParameterSampleDataAsyncTaskIds = new HashSet<object>();
		private readonly object refreshLinkedParameterSampleDataAsyncTaskIdsLock = new object();
		private readonly CompositeDisposable signalSubscriptions = new CompositeDisposable();
		/// <summary>
		/// Backing field for the container property, whose setter moves the event subscriptions
		/// from the old container to the new one.
		/// </summary>
		private ICompositeSessionContainerController compositeSessionContainerController;
		/// <summary>
		/// Starts at 0 and changes only through the clamping property setter. While it is 0,
		/// CheckParameterCount refuses every addition.
		/// </summary>
		private int maximumNumberOfParameters;
		private IReadOnlyList<IParameterSetController> parameterSetControllers;
		/// <summary>
		/// Set by Initialise and passed to every parameter controller that the factory creates.
		/// </summary>
		private Workbook workbook;
		/// <summary>
		/// Set through SetXAxisMappingInstance and copied into refreshes and data requests. The
		/// linked-data refresh dereferences it to map timestamps, so it has to be set before that
		/// refresh runs with a matching link.
		/// </summary>
		private IXAxisMappingInstance xAxisMappingInstance;
		#endregion

		#region Constructors
		public ParameterSetProvider(ILogger logger,
				ISignalBus signalBus,
				IModelController modelController,
				IConfigurationService configurationService,
				IParameterControllerFactory parameterControllerFactory,
				IParameterSetControllerFactory parameterSetControllerFactory,
				IParameterDataRepository parameterDataRepository,
				IParameterColorProvider parameterColorProvider,
				ISessionService sessionService,
				IAtlasMetrics metrics)
		{
			this.logger = logger;
			this.signalBus = signalBus;
			this.modelController = modelController;
			this.configurationService = configurationService;
			this.parameterControllerFactory = parameterControllerFactory;
			this.parameterSetControllerFactory = parameterSetControllerFactory;
			this.parameterDataRepository = parameterDataRepository;
			this.parameterColorProvider = parameterColorProvider;
			this.sessionService = sessionService;
			this.metrics = metrics;
			// Construction leaves the provider uninitialised, so most public methods throw until
			// Initialise runs. MaximumNumberOfParameters is not set here, and its default of 0
			// blocks additions until a caller raises it.
			SampleMode = SampleMode.All;
			CanAddParameters = true;
			IsInitialised = false;
			RefreshParameterProperties = false;

			LinkedParametersByUniqueId = new ConcurrentDictionary<System.Guid, IList<IParameterController>>();
			parameterSetControllersByInstanceIdentifier = new ConcurrentDictionary<System.Guid, IParameterSetController>();
			ParameterSetControllers = new List<IParameterSetController>();

			// Attached for the provider's lifetime and detached in OnDisposeManagedResources. The
			// handler strips the controllers of an unloaded session out of every link list.
			this.sessionService.CompositeSessionUnloaded += SessionServiceCompositeSessionUnloaded;

			// Reads the compare-mode configuration once now.
			// SetParameterPropertiesToPrimaryForEachSession reads it again on every call, so later
			// configuration changes take effect there.
			SetCompareModeSetting();
		}

		/// <summary>
		/// True only when the compare-mode configuration value parses to
		/// CompareModeSettings.PrimarySession. A missing or unparsable value leaves it false.
		/// </summary>
		internal bool CompareModeIsPrimary { get; set; }
		#endregion

		#region Events
		public event EventHandler<ParameterSetControllersEventArgs> AllParameterSetControllersSyncedToSession;

		public event EventHandler<ParameterSetControllersIndexChangeEventArgs> DisplayIndexesRefreshed;

		public event EventHandler<ParameterSetControllersEventArgs> LoadCompareSetSessionCompleted;

		public event EventHandler<ParameterSetControllersEventArgs> LoadParameterSetsFromModelCompleted;

		public event EventHandler<ParameterControllerEventArgs> ParameterControllerAdded;

		public event EventHandler<ParameterControllerEventArgs> ParameterControllerCleared;

		public event EventHandler<ParameterControllerEventArgs> ParameterControllerClearing;

		public event EventHandler<ParameterControllerEventArgs> ParameterControllerRemoved;

		public event EventHandler<ParameterControllerEventArgs> ParameterControllerRemoving;

		public event EventHandler<ParameterControllersEventArgs> ParameterSelectionChanged;

		public event EventHandler<ParameterSetControllerEventArgs> ParameterSetControllerAdded;

		public event EventHandler<ParameterSetControllerEventArgs> ParameterSetControllerRemoved;

		public event EventHandler<ParameterSetControllersEventArgs> ParameterSetControllersReordered;

		public event EventHandler<ParameterSetControllersEventArgs> ParameterSetControllerSyncedToSession;

		public event EventHandler<ParameterSetControllersEventArgs> ParameterSetSelectionChanged;

		public event EventHandler<AsyncCompletedEventArgs> RefreshLinkedParameterDataCompleted;

		public event EventHandler<AsyncCompletedEventArgs> RefreshLinkedParameterSampleDataCompleted;

		public event EventHandler<ParameterControllersEventArgs> SessionParameterSelectionChanged;

		public event EventHandler UnderlyingDataSourceChanged;

		public event EventHandler Updated;
		#endregion

		#region Properties
		public IReadOnlyList<IParameterController> AvailableParameterControllers
		{
			get
			{
				// Skips sets that are unavailable or marked as background, then keeps only the
				// available controllers inside the remaining sets. A new list is built on every
				// read.
				return ParameterSetControllers
						.Where(psc => psc.IsAvailable && !psc.IsBackgroundParameter)
						.SelectMany(x => x.ParameterControllers)
						.Where(x => x.IsAvailable)
						.ToList();
			}
		}

		public IReadOnlyList<IParameterController> AvailablePrimaryParameterControllers
		{
			get
			{
				// Takes each remaining set's Primary controller and drops sets that have none, so
				// the result can be shorter than the number of visible sets.
				return ParameterSetControllers
						.Where(psc => psc.IsAvailable && !psc.IsBackgroundParameter)
						.Select(x => x.Primary)
						.Where(x => x != null)
						.ToList();
			}
		}

		public bool CanAddParameters { get; set; }

		public ICompositeSessionContainerController CompositeSessionContainerController
		{
			get
			{
				return compositeSessionContainerController;
			}

			set
			{
				// Detaching from the old container before replacing it stops handlers from being
				// attached twice when the same container is assigned again, and stops a previous
				// container from driving this provider.
				if (compositeSessionContainerController != null)
					UnsubscribeFromCompositeSessionContainerControllerEvents(compositeSessionContainerController);

				compositeSessionContainerController = value;

				if (compositeSessionContainerController != null)
					SubscribeToCompositeSessionContainerControllerEvents(compositeSessionContainerController);
			}
		}

		public CompositeSessionContainerIdentifier CompositeSessionControllerContainerInstanceIdentifier { get; set; }

		/// <summary>
		/// The display model whose ParameterSets list mirrors the order of ParameterSetControllers.
		/// Initialise creates an empty one when it is given null.
		/// </summary>
		internal Display Display { get; private set; }

		public bool IsEmpty
		{
			// Based on the registration dictionary rather than the list. The refresh methods use
			// it to return early when no set is registered.
			get { return !parameterSetControllersByInstanceIdentifier.Any(); }
		}

		public bool IsInitialised { get; private set; }

		/// <summary>
		/// Maps a link id to an ordered list of linked controllers. LinkParameter can pad these
		/// lists with null placeholders, so code that reads them checks for null.
		/// </summary>
		internal ConcurrentDictionary<System.Guid, IList<IParameterController>> LinkedParametersByUniqueId { get; }

		public int MaximumNumberOfParameters
		{
			get
			{
				return maximumNumberOfParameters;
			}

			set
			{
				// Clamps the value into 0..1000. For example -5 stores 0, 1500 stores 1000, and 12
				// is stored as given.
				var val = value;

				if (value < 0)
					val = 0;

				if (value > 1000)
					val = 1000;

				maximumNumberOfParameters = val;
			}
		}

		public IReadOnlyList<IParameterSetController> ParameterSetControllers
		{
			get
			{
				// The lock guards only the read of the reference. No list is changed after it is
				// published, so enumerating the returned list outside the lock is stable.
				lock (parameterSetControllersLock)
					return parameterSetControllers;
			}

			private set
			{
				// The setter itself takes no lock. Every assignment after construction is made
				// while holding parameterSetControllersLock.
				parameterSetControllers = value;
			}
		}

		public SampleMode SampleMode { get; set; }

		public IScopeIdentity ScopeIdentity { get; private set; }

		/// <summary>
		/// Set when a set reports a newly added controller, and cleared at the end of
		/// SetParameterPropertiesToPrimaryForEachSession. It gates whether primary properties are
		/// copied to the other sessions.
		/// </summary>
		private bool RefreshParameterProperties { get; set; }
		#endregion

		#region Instance Methods
		public IParameterSetController AddParameter(IParameter parameter)
		{
			// Adds a foreground parameter, which takes the next colour from the colour provider.
			return AddParameter(parameter, false);
		}

		public IParameterSetController AddParameter(IParameter parameter, bool isBackgroundParameter)
		{
			// The initialisation check throws, while the permission and count checks post a
			// warning status message and return null. The null-parameter test comes after those
			// checks, so a null argument can still trigger the warnings.
			CheckInitialised();

			if (!CheckCanAddParameter() || !CheckParameterCount())
			{
				return null;
			}

			if (parameter == null)
			{
				logger.Debug("Attempt to add NULL Parameter to ParameterSetProvider: {0}", ScopeIdentity.Identity);
				return null;
			}

			// A background set gets AtlasColor.Default with requiresColor false. A foreground set
			// takes the provider's next colour, and the parameter controller created below shares
			// that colour.
			var parameterSetController = parameterSetControllerFactory.Create(
				parameter.Identifier,
				parameter.Name,
				parameter.ApplicationName,
				ScopeIdentity,
				parameterColorProvider,
				isBackgroundParameter ? AtlasColor.Default : parameterColorProvider.TakeNextColor(),
				parameterSetModel: null,
				showInBrowser: parameter.ShowInBrowser,
				requiresColor: !isBackgroundParameter);

			// Builds the model for the single controller created here from the parameter's own
			// identifier, name and application name.
			var firstParamModel = new ParameterModel(
				parameter.Identifier,
				parameter.Name,
				parameter.ApplicationName);

			var parameterController = parameterControllerFactory.Create(
				parameter,
				ScopeIdentity,
				modelController,
				parameterSetController.Color,
				workbook,
				firstParamModel,
				parameterSetController);

			// Copies the provider's current SampleMode. Later assignments to SampleMode are not
			// pushed into existing controllers by the property.
			parameterController.SampleMode = SampleMode;

			// The session list passed here is null when no container is attached, because the
			// null-conditional access yields null.
			parameterSetController.AddParameterController(parameterController, CompositeSessionContainerController?.CompositeSessions);
			parameterSetController.IsBackgroundParameter = isBackgroundParameter;

			// Registration repeats the permission and count checks, adds the set to the list and
			// the display models, and raises the added and updated events.
			AddParameterSetController(parameterSetController);

			return parameterSetController;
		}

		public IParameterSetController AddParameterSet(IParameterSet parameterSet, ParameterSetModel parameterSetModel = null, bool isBackgroundParameter = false)
		{
			CheckInitialised();

			if (!CheckCanAddParameter() || !CheckParameterCount())
			{
				return null;
			}

			// Either argument is enough on its own. A supplied model is used as it is; otherwise a
			// model is built from the parameter set's name, application name and identifier.
			if (parameterSet == null && parameterSetModel == null)
			{
				logger.Debug("Attempt to add NULL Parameter to ParameterSetProvider: {0}", ScopeIdentity.Identity);
				return null;
			}

			// Only the identifier "TDiff:Internal" is limited to a single set. When only a model
			// is passed, this check is skipped.
			if (parameterSet != null && !CheckForTDiffSingleness(parameterSet.Identifier))
			{
				logger.Debug("Attempt to add a duplicated TDiff to ParameterSetProvider: {0}", ScopeIdentity.Identity);
				return null;
			}

			if (parameterSetModel == null)
			{
				parameterSetModel = new ParameterSetModel()
				{
					Name = parameterSet.Name,
					ApplicationName = parameterSet.ApplicationName,
					Identifier = parameterSet.Identifier,
				};
			}

			// The model path attaches one parameter controller per composite session of the
			// attached container, unlike AddParameter, which adds a single controller.
			return CreateParameterSetControllerFromModel(parameterSetModel, isBackgroundParameter);
		}

		public IParameterSetController AddParameterSet(ParameterSetModel parameterSetModel)
		{
			CheckInitialised();

			if (!CheckCanAddParameter() || !CheckParameterCount())
			{
				return null;
			}

			if (parameterSetModel == null)
			{
				logger.Debug("Attempt to add NULL Parameter to ParameterSetProvider: {0}", ScopeIdentity.Identity);
				return null;
			}

			// Unlike the overload above, this overload checks the model's own identifier.
			if (!CheckForTDiffSingleness(parameterSetModel.Identifier))
			{
				logger.Debug("Attempt to add a duplicated TDiff to ParameterSetProvider: {0}", ScopeIdentity.Identity);
				return null;
			}

			return CreateParameterSetControllerFromModel(parameterSetModel);
		}

		public void AddParameterSets(IEnumerable<IParameterSet> parameterSets)
		{
			foreach (var parameterSet in parameterSets)
			{
				AddParameterSet(parameterSet);
			}
		}

		public void AddParameterSets(IEnumerable<ParameterSetModel> parameterSets)
		{
			foreach (var parameterSet in parameterSets)
			{
				AddParameterSet(parameterSet);
			}
		}

		public void AddParameterSets(IEnumerable<IParameterSet> parameterSets, int targetIndex)
		{
			foreach (var parameterSet in parameterSets)
			{
				// Each set is moved to targetIndex right after it is added, and targetIndex then
				// advances, so the sets keep their input order. For example, adding X and Y at 1
				// to [A,B] gives [A,X,B] and then [A,X,Y,B]. A refused set returns null and
				// ReorderParameters ignores it, but the index still advances.
				var paramset = AddParameterSet(parameterSet);
				ReorderParameters(paramset, targetIndex);
				targetIndex++;
			}
		}

		public void AddParameterSets(IEnumerable<ParameterSetModel> parameterSets, int targetIndex)
		{
			foreach (var parameterSet in parameterSets)
			{
				var paramset = AddParameterSet(parameterSet);
				ReorderParameters(paramset, targetIndex);
				targetIndex++;
			}
		}

		public void ClearParameterSets()
		{
			// Swaps in an empty list and empties the display models under the same lock, so the
			// two stay in step.
			lock (parameterSetControllersLock)
			{
				ParameterSetControllers = new List<IParameterSetController>();
				Display.ParameterSets.ClearAndTrimExcess();
			}

			parameterSetControllersByInstanceIdentifier.Clear();

			// Passing index 0 tells listeners that every display position may have changed.
			NotifyDisplayIndexesRefreshed(0);
		}

		public void ClearParametersForCompositeSession(CompositeSessionKey compositeSessionKey, bool inCompareMode)
		{
			if (CompositeSessionContainerController == null)
			{
				return;
			}

			// A set's controllers are addressed by the session's position in the container, so the
			// controller at that position is removed from every set, and a set too short to have
			// one is logged and skipped. For example, a key that matches the second session
			// removes ParameterControllers[1] from each set.
			var sessionIndex = CompositeSessionContainerController.CompositeSessions.ToList().FindIndex(s => s.Key.Equals(compositeSessionKey));
			if (sessionIndex == -1)
			{
				logger.Debug($"ClearParametersForCompositeSession couldn't find index of CompositeSession {compositeSessionKey} with the CompositeSessionContainer");
				return;
			}

			foreach (var parameterSetController in ParameterSetControllers)
			{
				var parameterController = parameterSetController.ParameterControllers.ElementAtOrDefault(sessionIndex);

				if (parameterController == null)
				{
					logger.Debug($"ClearParametersForCompositeSession couldn't find ParameterController at index {sessionIndex} in ParameterSetInstance {parameterSetController.InstanceIdentifier} in CompositeSessionContainerController instance {CompositeSessionContainerController.InstanceIdentifier}");
				}
				else
				{
					RemoveParameterController(parameterController);
				}
			}
		}

		public void ClearUnderlyingParameter(IParameterController parameterController)
		{
			var parameterSetController = FindParameterSetContainingParameter(parameterController);

			if (parameterSetController == null)
			{
				logger.Warning("Attempt to clear ParameterController: {0} from non-existing ParameterSetController", parameterController.Identifier);
				return;
			}

			// The owning set is found by instance id, and the set performs the clear by that id.
			parameterSetController.ClearUnderlyingParameterFromParameterController(parameterController.InstanceIdentifier);
		}

		public void DeselectSelectedParameters()
		{
			// Clears the flag on every controller of every set, and then on the set itself. Each
			// loop takes its count once before it starts.
			for (int psCount = this.ParameterSetControllers.Count, i = 0; i < psCount; i++)
			{
				for (int pCount = this.ParameterSetControllers[i].ParameterControllers.Count, j = 0; j < pCount; j++)
				{
					this.ParameterSetControllers[i].ParameterControllers[j].IsSelected = false;
				}

				this.ParameterSetControllers[i].IsSelected = false;
			}
		}

		public IReadOnlyList<IParameterSetController> GetParameterSetControllersWithSelectedParameterControllers()
		{
			CheckInitialised();

			// Returns the sets that have at least one selected controller, in display order.
			// MoveSelectedParameters relies on that order.
			return ParameterSetControllers.Where(x => x.ParameterControllers.Any(p => p.IsSelected)).ToList();
		}

		public IParameterSetController GetParentParameterSetController(IParameterController parameterController)
		{
			// Matches by reference through Contains, whereas FindParameterSetContainingParameter
			// matches by instance id.
			return ParameterSetControllers.FirstOrDefault(parameterSetController => parameterSetController.ParameterControllers.Contains(parameterController));
		}

		public IReadOnlyList<IParameterController> GetSelectedParameters()
		{
			CheckInitialised();
			// Includes controllers in unavailable sets, unlike GetSelectedParameterControllers,
			// which reads each set's AvailableParameterControllers.
			return ParameterSetControllers.SelectMany(x => x.ParameterControllers).ToList().Where(x => x.IsSelected).ToList();
		}

		public IReadOnlyList<IParameterSetController> GetSelectedParameterSetControllers()
		{
			CheckInitialised();

			return ParameterSetControllers.Where(c => c.IsSelected).ToList();
		}

		public void Initialise(IScopeIdentity scopeIdentity, Workbook workbook, Display display)
		{
			Initialise(scopeIdentity, workbook, display, false);
		}

		public void Initialise(IScopeIdentity scopeIdentity, Workbook workbook, Display display, bool force)
		{
			// The scope, workbook and display are stored first because the logging, colour and
			// loading steps below read them.
			Display = display;
			this.workbook = workbook;
			ScopeIdentity = scopeIdentity;

			if (Display == null)
			{
				logger.Trace("ParameterSetProvider {0} initialised with NULL display model, creating a new one.", ScopeIdentity.Identity);
				Display = new Display();
			}

			parameterColorProvider.Reset();

			// Loading runs while IsInitialised is still false. That works because the loading path
			// calls no CheckInitialised, and the flag is set only after loading finishes. The
			// permission and count checks still apply, so while MaximumNumberOfParameters is 0 no
			// saved set gets registered.
			LoadParameterSetsFromModel(Display.ParameterSets);

			IsInitialised = true;
		}

		public void LinkParameter(System.Guid linkIdentifier, IParameterController parameterController, int targetIndex = -1)
		{
			CheckInitialised();

			// GetOrAdd creates an empty list the first time a link id is seen.
			var linkedParams = LinkedParametersByUniqueId.GetOrAdd(linkIdentifier, x => new List<IParameterController>());

			if (targetIndex >= 0)
			{
				// An existing null slot at targetIndex is filled in place. For example, with three
				// entries where index 1 is null, targetIndex 1 fills that slot and the count stays
				// three.
				if (linkedParams.Count > targetIndex && linkedParams[targetIndex] == null)
				{
					linkedParams[targetIndex] = parameterController;
				}
				else
				{
					// The loop pads with nulls only up to targetIndex, so the controller is
					// inserted at targetIndex and existing entries keep their positions before it.
					// Link lists can hold nulls, so readers must skip them.
					for (int i = linkedParams.Count; i < targetIndex; i++)
					{
						linkedParams.Add(default);
					}

					// When the slot is occupied, Insert shifts that entry and every later one up
					// by one. For example, [X] with targetIndex 3 becomes [X,null,null,P].
					linkedParams.Insert(targetIndex, parameterController);
				}
			}
			else
			{
				// A negative targetIndex, including the default -1, appends to the end.
				linkedParams.Add(parameterController);
			}

			logger.Trace("Added parameter: {0} ({1}) to link: {2}.", parameterController.Identifier, parameterController.InstanceIdentifier, linkIdentifier);
		}

		public void MoveSelectedParameters(int insertIndex)
		{
			// -1 means there is no drop position, and the order is left unchanged.
			if (insertIndex == -1)
			{
				return;
			}

			var normalisedTargetIndex = insertIndex;

			// Works on a copy and publishes it only when every move is done, so readers of the
			// property do not see a half-moved order.
			var reindexedParameterSetControllers = ParameterSetControllers.ToList();
			var selectedParameterSetControllers = GetParameterSetControllersWithSelectedParameterControllers();
			if (selectedParameterSetControllers.Count > 0)
			{
				bool noIndicesPassed = true;
				int processedSelectedParameters = 0;
				int lastSelectedParameterIndex = 0;

				// The target drops by one unless the selected sets already form one block that
				// ends right before insertIndex and insertIndex is not past the end. For example,
				// with [A,B,C,D,E], B selected and insertIndex 4, the target becomes 3, and
				// removing B then inserting it at 3 gives [A,C,D,B,E].
				if (insertIndex == reindexedParameterSetControllers.Count || !SelectedParametersAreNextToEachOtherAndTargetIsNextIndex(selectedParameterSetControllers, reindexedParameterSetControllers, normalisedTargetIndex))
				{
					// less 1 to account for the removed selected param before insertion.
					normalisedTargetIndex--;
				}

				foreach (var selectedParameter in selectedParameterSetControllers)
				{
					if (noIndicesPassed)
					{
						// find where the selected param is in the reindexParamSetControllers (might not be the same as in the .ParameterSetControllers if other params coming before it have been removed)
						// and check if its index has been passed yet.
						var currentSelectedParameterIndex = GetNextSelectedParameterIndex(
							selectedParameterSetControllers,
							reindexedParameterSetControllers,
							processedSelectedParameters,
							lastSelectedParameterIndex);
						// The search stops being repeated after the first selected set found
						// beyond the target, because every following set is then moved upwards as
						// well. lastSelectedParameterIndex stays 0, so each search scans the copy
						// from its start.
						noIndicesPassed = normalisedTargetIndex >= currentSelectedParameterIndex;
					}

					// its inserting either after or before the target selected index: if after, add one to the insert index.
					if (!noIndicesPassed)
					{
						// When sets move upwards, the target grows by one per set so the moved
						// sets keep their order. For example, with D and E selected in [A,B,C,D,E]
						// and insertIndex 1, the target starts at 0, D lands at 1 and E at 2,
						// giving [A,D,E,B,C].
						normalisedTargetIndex++;
					}

					reindexedParameterSetControllers.Remove(selectedParameter);
					reindexedParameterSetControllers.Insert(normalisedTargetIndex, selectedParameter);
					processedSelectedParameters += 1;
				}

				lock (parameterSetControllersLock)
				{
					// Publishes the new order and rewrites the display models to match under the
					// same lock, then notifies with the original insertIndex as the first changed
					// position.
					this.parameterSetControllers = reindexedParameterSetControllers;
					ReorderParameterSetModels(parameterSetControllers);
				}

				NotifyUpdated();
				NotifyDisplayIndexesRefreshed(insertIndex);
			}
		}

		public void ProcessParameterSetsForSessionUnload(CompositeSessionKey compositeSessionKey)
		{
			CheckInitialised();
			foreach (var parameterSetController in ParameterSetControllers)
			{
				// Delegates to each set with the session key. Unlike SetCompositeSessionEnabled
				// with false, this provider removes no controller from the sets here.
				parameterSetController.ClearUnderlyingParameterFromParameterControllerForSession(compositeSessionKey);
			}
		}

		public void RefreshCalculatedParameters()
		{
			// Reads the field directly rather than the locked property, and it covers controllers
			// of unavailable and background sets too.
			foreach (var parameterController in parameterSetControllers.SelectMany(psc => psc.ParameterControllers))
			{
				parameterController.OnRefreshCalculatedParameters();
			}
		}

		public void RefreshCompositeData(CompositeSessionContainerKey containerSessionKey, IDataRange dataRange, long dataPoint, int sampleCount, double axisInterval, bool isLive, IParameterSetController parameterSetController = null)
		{
			CheckInitialised();

			// Returns before dataRange is touched when no set is registered.
			if (IsEmpty)
			{
				return;
			}

			if (parameterSetController != null)
			{
				// The passed set is matched by InstanceIdentifier against this provider's own
				// sets, so a set that is not registered here is ignored without any message.
				var thisPsc = ParameterSetControllers.FirstOrDefault(p => p.InstanceIdentifier == parameterSetController.InstanceIdentifier);
				if (thisPsc != null)
				{
					RefreshParameterSetController(containerSessionKey, dataPoint, axisInterval, isLive, thisPsc, dataRange.Start, dataRange.End, sampleCount);
				}
			}
			else
			{
				foreach (var parameterSetControllerItem in ParameterSetControllers)
				{
					RefreshParameterSetController(containerSessionKey, dataPoint, axisInterval, isLive, parameterSetControllerItem, dataRange.Start, dataRange.End, sampleCount);
				}
			}
		}

		public void RefreshCompositeSampleData(CompositeSessionContainerKey containerSessionKey, IDataRange dataRange, long dataPoint, double axisInterval, bool isLive, IParameterSetController parameterSetController = null)
		{
			CheckInitialised();

			if (IsEmpty)
			{
				return;
			}

			var start = dataRange.Start;
			var end = dataRange.End;

			if (parameterSetController != null)
			{
				var thisPsc = ParameterSetControllers.FirstOrDefault(p => p.InstanceIdentifier == parameterSetController.InstanceIdentifier);
				if (thisPsc != null)
				{
					RefreshParameterSetControllerSampleData(containerSessionKey, dataPoint, isLive, axisInterval, thisPsc, start, end);
				}
			}
			else
			{
				foreach (var parameterSetControllerItem in ParameterSetControllers)
				{
					RefreshParameterSetControllerSampleData(containerSessionKey, dataPoint, isLive, axisInterval, parameterSetControllerItem, start, end);
				}
			}
		}

		public void RefreshLinkedParameterDataAsync(
			IDataRange dataRange,
			IDictionary<System.Guid, int> sampleCountByLinkId,
			IDictionary<System.Guid, IBatchSampleDataResultContainer> batchDataResultContainersByLinkId,
			CompositeSessionContainerKey compositeSessionContainerKey,
			bool isLive,
			object taskId)
		{
			CheckInitialised();

			if (IsEmpty)
			{
				// An empty provider still raises the completion event, with no error, so callers
				// waiting on taskId are released.
				SignalRefreshLinkedParameterDataCompleted(null, taskId);
				return;
			}

			var batchDataRequests = new List<CompositeDataRequest>();

			foreach (var linkedParamKvp in sampleCountByLinkId)
			{
				var linkIdentifier = linkedParamKvp.Key;
				// A link id with no registered list produces no request.
				if (LinkedParametersByUniqueId.TryGetValue(linkIdentifier, out var parameterControllers))
				{
					var sampleCount = linkedParamKvp.Value;
					// One timestamp buffer per link, sized to that link's sample count and filled
					// once, then shared by every request made for that link.
					var mappedTimestamps = new SELNEVO.Core.TimestampValuesBase();

					mappedTimestamps.AllocTimestampAndValues(sampleCount);
					xAxisMappingInstance.GetMappedTimestampsInRange(dataRange.Start, dataRange.End, sampleCount, axisInterval: 0, false, mappedTimestamps);

					foreach (var parameterSetController in ParameterSetControllers)
					{
						// A set is requested when it owns any controller of the link, is available
						// and has a primary controller. Its stored range and sample count are
						// overwritten to match the request.
						if (parameterControllers.Any(p => parameterSetController.ParameterControllers.Contains(p))
							&& parameterSetController.IsAvailable
							&& parameterSetController.Primary != null)
						{
							parameterSetController.Start = dataRange.Start;
							parameterSetController.End = dataRange.End;
							parameterSetController.SampleCount = sampleCount;

							var _dataRange = new DataRange(dataRange.Start, dataRange.End) { SampleCount = sampleCount };

							var dataRequest = new TimestampCompositeDataRequest(
								Guid.NewGuid(),
								compositeSessionContainerKey,
								isLive,
								DoNothingOnIndividualCompositeDataRequestCompleted,
								null)
							{
								ParameterSet = parameterSetController,
								ParameterInstance = parameterSetController.Primary,
								DataRange = _dataRange,
								SampleMode = SampleMode,
								AxisMappingInstance = xAxisMappingInstance,
								MappedTimestamps = mappedTimestamps
							};

							// Interpolation is decided per set by its primary controller.
							if (parameterSetController.Primary.InterpolateBetweenSamples)
							{
								dataRequest.Flags |= DataRequestFlags.InterpolateBetweenSamples;
							}


							dataRequest.IsLive = isLive;

							batchDataRequests.Add(dataRequest);
						}
					}
				}
			}


			// The batch carries the set list, the link map and the per-link result containers, and
			// it reports back through OnRefreshLinkedParameterDataCompleted with taskId.
			var request = new CompositeBatchDataRequest(ParameterSetControllers, batchDataRequests, batchDataResultContainersByLinkId, LinkedParametersByUniqueId, OnRefreshLinkedParameterDataCompleted, taskId);
			// The id is registered before the batch is handed over, so a completion that arrives
			// during LoadCompositeBatchData still finds it. Reusing an id that is still in flight
			// throws before any request is sent, although the set ranges above have already been
			// updated.
			lock (refreshLinkedParameterDataAsyncTaskIdsLock)
			{
				if (!refreshLinkedParameterDataAsyncTaskIds.Add(taskId))
				{
					throw new InvalidOperationException("Attempting to reuse a task ID that is already in use");
				}
			}

			CompositeBatchDataRequest(request);
		}

		public void RefreshLinkedParameterSampleDataAsync(
			IDataRange dataRange,
			IDictionary<System.Guid, IParameterSetControllerLinkCollection> parameterSetLinksByPrimaryParameterSetId,
			IDictionary<System.Guid, IBatchSampleDataResultContainer> batchSampleDataResultContainersByLinkId,
			CompositeSessionContainerKey compositeSessionContainerKey,
			bool isLive,
			object taskId)
		{
			CheckInitialised();

			if (IsEmpty)
			{
				SignalRefreshLinkedParameterSampleDataCompleted(null, taskId);
				return;
			}

			// Each missing prerequisite (no registered sets, no container, no primary session)
			// ends the call with a completion event that carries no error.
			var sessionContainer = CompositeSessionContainerController;

			if (sessionContainer == null)
			{
				SignalRefreshLinkedParameterSampleDataCompleted(null, taskId);
				return;
			}

			var containerKey = sessionContainer.Key;
			var primarySession = sessionContainer.PrimaryCompositeSession;

			if (primarySession == null)
			{
				SignalRefreshLinkedParameterSampleDataCompleted(null, taskId);
				return;
			}

			var primarySessionKey = primarySession.Key;
			// Requests are grouped by the primary set's instance id.
			var compositeBatchRequestCollectionsByParamSetId = new Dictionary<System.Guid, ICompositeBatchSampleDataRequestCollection>();

			foreach (var collection in parameterSetLinksByPrimaryParameterSetId.Values)
			{
				var primaryParameterSetController = collection.PrimaryItem;
				primaryParameterSetController.Start = dataRange.Start;
				primaryParameterSetController.End = dataRange.End;

				var linkedParameterSetControllers = collection.LinkedItems;

				// The primary set asks, against the primary session, for all samples after the
				// start of the range rather than for a fixed count.
				var primaryRequest = new CompositeSampleDataRequest(
					Guid.NewGuid(),
					compositeSessionContainerKey,
					isLive,
					DoNothingOnIndividualCompositeDataRequestCompleted,
					taskId: null)
				{
					ParameterSet = primaryParameterSetController,
					ParameterInstance = primaryParameterSetController.Primary,
					CompositeSessionKey = primarySessionKey,
					CompositeSessionContainerKey = containerKey,
					DataRange = dataRange,
					SampleDirection = SampleDirection.After, //just to be explicit
					SampleCount = null, //just to be explicit
					AxisMappingInstance = xAxisMappingInstance
				};

				// When two link collections share one primary set, the first collection's primary
				// request is kept and the later collection's secondaries are added to it.
				if (!compositeBatchRequestCollectionsByParamSetId.TryGetValue(primaryParameterSetController.InstanceIdentifier, out var requestCollection))
				{
					requestCollection = new CompositeBatchSampleDataRequestCollection(primaryRequest);
					compositeBatchRequestCollectionsByParamSetId[primaryParameterSetController.InstanceIdentifier] = requestCollection;
				}

				foreach (var linkedParameterSetController in linkedParameterSetControllers)
				{
					// Linked entries that are null or have no primary controller are skipped.
					if (linkedParameterSetController?.Primary != null)
					{
						// Linked sets get timestamp requests that are also keyed to the primary
						// session.
						var secondaryRequest = new TimestampCompositeDataRequest(
							Guid.NewGuid(),
							compositeSessionContainerKey,
							isLive,
							DoNothingOnIndividualCompositeDataRequestCompleted,
							taskId: null)
						{
							ParameterSet = linkedParameterSetController,
							ParameterInstance = linkedParameterSetController.Primary,
							CompositeSessionKey = primarySessionKey,
							CompositeSessionContainerKey = containerKey,
							DataRange = dataRange,
							SampleMode = SampleMode,
							AxisMappingInstance = xAxisMappingInstance,
						};

						linkedParameterSetController.Start = dataRange.Start;
						linkedParameterSetController.End = dataRange.End;

						if (linkedParameterSetController.Primary.InterpolateBetweenSamples)
						{
							secondaryRequest.Flags |= DataRequestFlags.InterpolateBetweenSamples;
						}

						requestCollection.AddSecondaryRequest(secondaryRequest);
					}
				}
			}

			var request = new CompositeBatchSampleDataRequest(primarySessionKey, ParameterSetControllers, batchSampleDataResultContainersByLinkId, LinkedParametersByUniqueId, compositeBatchRequestCollectionsByParamSetId, OnRefreshLinkedParameterSampleDataCompleted, taskId);
			// The same task-id registration as the linked-data path, using the sample-data set of
			// ids and its lock.
			lock (refreshLinkedParameterSampleDataAsyncTaskIdsLock)
			{
				if (!refreshLinkedParameterSampleDataAsyncTaskIds.Add(taskId))
				{
					throw new InvalidOperationException("Attempting to reuse a task ID that is already in use");
				}
			}

			CompositeBatchSampleDataRequest(request);
		}

		public void RefreshLinkParameters(System.Guid linkIdentifier, IEnumerable<IParameterController> parameterControllers)
		{
			// Replaces the link's contents. Existing members are removed, and the link id is
			// dropped if that empties it. Each given controller is then appended in order, which
			// recreates the link; an empty sequence leaves the link removed.
			UnlinkAllParameters(linkIdentifier);

			foreach (var parameterController in parameterControllers)
			{
				LinkParameter(linkIdentifier, parameterController);
			}
		}

		public void RefreshSelectedParameterControllers()
		{
			// Reports every selected controller, including those in unavailable sets.
			SessionParameterSelectionChanged?.Invoke(this, new ParameterControllersEventArgs(GetSelectedSessionParameterControllers()));
		}

		public bool RemoveParameterController(IParameterController parameterController, bool removeModel = false)
		{
			if (parameterController == null)
			{
				logger.Warning("Attempt to remove NULL ParameterController from ParameterSetProvider: {0}", ScopeIdentity.Identity);
				return false;
			}

			// The owning set is found by instance id.
			var parameterSetController = FindParameterSetContainingParameter(parameterController);

			if (parameterSetController == null)
			{
				logger.Warning("Attempt to remove ParameterController: {0} from non-existing ParameterSetController", parameterController.Identifier);
				return false;
			}

			parameterSetController.RemoveParameterController(parameterController.InstanceIdentifier);

			if (removeModel)
			{
				// With removeModel set, the controller's model is also taken out of the set's
				// saved model.
				parameterSetController.Model.Parameters.Remove(parameterController.Model);
			}

			logger.Trace("ParameterController removed: {0}", parameterController.InstanceIdentifier);
			return true;
		}

		public bool RemoveParameterSetController(string parameterIdentifier)
		{
			// Removes only the first set that has that identifier.
			var parameterSetControllerByIdentifier = ParameterSetControllers.FirstOrDefault(p => p.Identifier == parameterIdentifier);
			return parameterSetControllerByIdentifier != null && RemoveParameterSetController(parameterSetControllerByIdentifier);
		}

		public bool RemoveParameterSetController(IParameterSetController parameterSetControllerToRemove)
		{
			var removeResult = true;

			foreach (var parameter in parameterSetControllerToRemove.ParameterControllers)
			{
				// Because of the &=, a failure does not stop the loop, so every controller is
				// still attempted, and the result reports whether all of them succeeded.
				removeResult &= RemoveParameterController(parameter);
			}

			lock (parameterSetControllersLock)
			{
				ParameterSetControllers = ParameterSetControllers
					.Where(psc => psc.InstanceIdentifier != parameterSetControllerToRemove.InstanceIdentifier)
					.ToList();

				// The display model is matched by Guid, not by reference.
				var removeIndex = Display.ParameterSets
					.FindIndex(p => p.Guid == parameterSetControllerToRemove.Model.Guid);
				if (removeIndex != -1)
				{
					Display.ParameterSets.RemoveAt(removeIndex);
				}
			}

			parameterSetControllersByInstanceIdentifier.TryRemove(parameterSetControllerToRemove.InstanceIdentifier, out var removeParameterSetController);

			// The set's colour is released even when the set was not registered or a controller
			// removal failed.
			parameterColorProvider.ReleaseColor(parameterSetControllerToRemove.Color);

			// When the set was not registered or any controller could not be removed, no removed
			// event is raised, although the set has already left the list and the display models.
			if (removeParameterSetController == null || !removeResult)
			{
				return false;
			}

			NotifyParameterSetControllerRemoved(parameterSetControllerToRemove);

			var parameterSetControllerIndex = GetParameterSetControllerIndex(removeParameterSetController);
			NotifyDisplayIndexesRefreshed(parameterSetControllerIndex);

			return true;
		}

		public bool RemoveParameterSetControllerIfEmpty(IParameterSetController parameterSetController, bool removeModel = false)
		{
			// Null entries do not count as members, so a set that holds only nulls is removed.
			if (parameterSetController.ParameterControllers.Any(pc => pc != null))
			{
				return false;
			}

			logger.Trace("ParameterSetProvider: {0} removing EMPTY ParameterSetViewModel: {1}", ScopeIdentity.Guid, parameterSetController.InstanceIdentifier);

			RemoveParameterSetController(parameterSetController);
			UnregisterEventSubscriptions(parameterSetController);

			// A set that is not available gets its removed and updated events raised here, in
			// addition to any raised by RemoveParameterSetController.
			if (!parameterSetController.IsAvailable)
			{
				NotifyParameterSetControllerRemoved(parameterSetController);
				NotifyUpdated();
			}

			// The set is disposed and true is returned whatever the removal result was.
			parameterSetController.Dispose();

			return true;
		}

		public void RemoveSelectedParameters()
		{
			var paramsToRemove = GetSelectedParameters();

			// Walks the selection backwards and passes removeModel true, so the removed
			// controllers' models leave the saved set as well. A set left with no controllers is
			// then removed.
			for (int i = paramsToRemove.Count - 1; i >= 0; i--)
			{
				var paramSetController = GetParentParameterSetController(paramsToRemove[i]);
				RemoveParameterController(paramsToRemove[i], true);

				if (paramSetController.ParameterControllers.Count == 0)
				{
					RemoveParameterSetController(paramSetController);
				}
			}
		}

		public void ReorderParameters(IParameterSetController targetParameterSetController, int newIndex)
		{
			if (targetParameterSetController == null)
			{
				return;
			}

			// newIndex is a position in the list after the set has been taken out. For example,
			// moving C in [A,B,C,D] to index 0 gives [C,A,B,D].
			var reorderedParameterSetControllers = ParameterSetControllers.ToList();
			reorderedParameterSetControllers.Remove(targetParameterSetController);
			reorderedParameterSetControllers.Insert(newIndex, targetParameterSetController);

			lock (parameterSetControllersLock)
				parameterSetControllers = reorderedParameterSetControllers;

			// The display models are rebuilt from the new order, so they follow the controllers
			// one to one.
			ReorderParameterSetModels(parameterSetControllers);

			NotifyUpdated();
			NotifyDisplayIndexesRefreshed(newIndex);
		}

		public void ReorderParameters(System.Guid linkedParametersUniqueId, IReadOnlyList<IParameterController> parameterControllers)
		{
			// With a single set there is nothing to reorder.
			if (this.ParameterSetControllers.Count == 1)
			{
				return;
			}

			// The models are reordered first, and then the link list is overwritten in the same
			// order.
			ReorderParameterSetModels(parameterControllers);

			ReorderLinkedParameters(linkedParametersUniqueId, parameterControllers);

			NotifyUpdated();
		}

		public void ReorderParameterSetModels(IEnumerable<IParameterController> parameterControllers)
		{
			// Each controller is mapped to the first set model that contains its model, and the
			// resulting (position, model) pairs keep the controllers' order. ReorderModelsByIndex
			// then refills only those positions.
			var parameterSetModels = Display.ParameterSets;
			var localParameterSetModels = new List<ParameterSetModel>(Display.ParameterSets);
			var reorderedModels = new List<ReorderModel>(Display.ParameterSets.Count);

			foreach (var parameterController in parameterControllers.Where(x => x != null))
			{
				for (int index = 0; index < parameterSetModels.Count; index++)
				{
					if (parameterSetModels[index] != null && parameterSetModels[index].Parameters.Contains(parameterController.Model))
					{
						var model = new ReorderModel(index, parameterSetModels[index]);
						reorderedModels.Add(model);
						break;
					}
				}
			}

			// For example, with models [M0,M1,M2] and controllers belonging to M2 and then M0, the
			// pairs are (2,M2) and (0,M0). The positions are handed out as 0 and 2, and the result
			// is [M2,M1,M0].
			Display.ParameterSets = ReorderModelsByIndex(reorderedModels, localParameterSetModels);
		}

		public void SelectParameters(IReadOnlyCollection<System.Guid> parameterInstanceIdentifiers, ParameterSelectionMode mode)
		{
			// Counts the identifiers still to be matched. Each match lowers it, and the method
			// returns once all of them have been found.
			int numberOfSelectedParameters = parameterInstanceIdentifiers.Count;

			var isParameterSelectedCollection = new List<bool>();
			for (int psCount = this.ParameterSetControllers.Count, i = 0; i < psCount; i++)
			{
				var parameterSetController = this.ParameterSetControllers[i];
				// A snapshot of the remaining count, compared after the inner loop to tell whether
				// this set held any match.
				int currentSelectedCount = numberOfSelectedParameters;
				bool parameterSetControllerIsSelected = false;

				isParameterSelectedCollection.Clear();

				int pCount = parameterSetController.ParameterControllers.Count;
				for (int j = 0; j < pCount; j++)
				{
					var parameterController = parameterSetController.ParameterControllers[j];
					var parameterControllerIsSelected = parameterController.IsSelected;

					// Search through collection
					if (parameterInstanceIdentifiers.Contains(parameterController.InstanceIdentifier))
					{
						// Only controllers named in the identifiers change. Every other controller
						// keeps its current state in the collected list.
						switch (mode)
						{
							case ParameterSelectionMode.Select: // Select
								{
									parameterControllerIsSelected = true;
									break;
								}

							case ParameterSelectionMode.Deselect: // Deselect
								{
									parameterControllerIsSelected = false;
									break;
								}

							case ParameterSelectionMode.Toggle: // Toggle
								{
									parameterControllerIsSelected = !parameterController.IsSelected;
									break;
								}
						}

						numberOfSelectedParameters--;
					}

					parameterSetControllerIsSelected = parameterSetControllerIsSelected || parameterControllerIsSelected;

					// store the isSelected state so the selection buttons can be updated all in one go.
					isParameterSelectedCollection.Add(parameterControllerIsSelected);
				}

				// its more efficient to only act on the current number of selected params being changed.
				if (numberOfSelectedParameters != currentSelectedCount)
				{
					// A set's flag becomes true when any of its controllers ends up selected after
					// the change. For example, toggling the only selected controller of a set
					// clears both that controller and the set.
					parameterSetController.IsSelected = parameterSetControllerIsSelected;

					for (int j = 0; j < pCount; j++)
					{
						parameterSetController.ParameterControllers[j].IsSelected = isParameterSelectedCollection[j];
					}
				}

				// Stops as soon as every identifier has been matched, so sets after that point are
				// not visited.
				if (numberOfSelectedParameters <= 0)
				{
					return;
				}
			}
		}

		// switching a composite session of the composite session container on or off
		public void SetCompositeSessionEnabled(CompositeSessionKey compositeSessionKey, bool isEnabled)
		{
			// Enabling resynchronises the whole container, but only when the key belongs to it.
			// Disabling removes every controller that carries that session key from every set.
			if (isEnabled)
			{
				if (CompositeSessionContainerController?.CompositeSessions.FirstOrDefault(c => c.Key == compositeSessionKey) != null)
				{
					SynchroniseCompositeSessionContainerParameters();
				}
			}
			else
			{
				RemoveParametersForCompositeSession(compositeSessionKey);
			}
		}

		public void SetXAxisMappingInstance(IXAxisMappingInstance newXAxisMappingInstance)
		{
			// Stored here only. Existing sets receive the new mapping at their next refresh.
			xAxisMappingInstance = newXAxisMappingInstance;
		}

		public void SynchroniseCompositeSessionContainerParameters()
		{
			// The metric timer covers only the loop, and the notifications below run after it. A
			// missing container returns from the whole method, so those notifications are skipped.
			using (metrics.GetMetricTimer(MetricDefinitions.SynchroniseCompositeSessionContainerParameters))
			{
				if (CompositeSessionContainerController == null)
					return;

				int index = 0;
				// index counts available sessions only, so an unavailable session takes no
				// controller slot. Each set's controllers are lined up with the available sessions
				// in container order.
				foreach (var compositeSessionController in CompositeSessionContainerController.CompositeSessions)
				{
					if (compositeSessionController.IsAvailable)
					{
						foreach (var parameterSetController in ParameterSetControllers)
						{
							// A mapped set looks up the session parameter by its model's
							// identifier instead of its own.
							var identifier = parameterSetController.IsMapped ? parameterSetController.Model.Identifier : parameterSetController.Identifier;
							var newParameter = compositeSessionController.GetParameterByIdentifier(identifier);

							// A set hidden from the browser falls back to the first session
							// controller's parameter, looked up by the set's own identifier;
							// GetParameterIfHidden applies the same fallback.
							if (newParameter == null && !parameterSetController.ShowInBrowser)
							{
								newParameter = compositeSessionController.SessionControllers.FirstOrDefault()?.GetParameter(parameterSetController.Identifier);
							}

							IParameterController parameterController;
							// An existing controller in this slot is reused and rebound to the
							// session. Otherwise a model for the slot is found or cloned, and a
							// new controller is created with that model's saved colour or the
							// set's colour.
							if (index < parameterSetController.ParameterControllers.Count)
							{
								parameterController = parameterSetController.ParameterControllers[index];
								parameterController.CompositeSessionKey = compositeSessionController.Key;
							}
							else
							{
								var parameterModel = GetOrCreateParameterModelForIndex(parameterSetController.Model, index);
								var savedColor = new AtlasColor();
								// A colour equal to a freshly constructed AtlasColor counts as no
								// saved colour.
								parameterModel?.TryGetValue("Color", out savedColor);
								parameterController = parameterControllerFactory.Create(
									newParameter,
									ScopeIdentity,
									modelController,
									savedColor == new AtlasColor() ? parameterSetController.Color : savedColor,
									workbook,
									parameterModel,
									parameterSetController);
								parameterController.CompositeSessionKey = compositeSessionController.Key;

								parameterSetController.AddParameterControllerFromModel(parameterController, CompositeSessionContainerController.CompositeSessions);
							}

							parameterController.SynchroniseParameter(newParameter, parameterController.Model.Color);
							// The controller of the first available session becomes the primary.
							parameterController.IsPrimary = (index == 0);
						}

						index++;
					}
				}
			}

			// When every set is available, AllParameterSetControllersSyncedToSession is raised;
			// otherwise ParameterSetControllerSyncedToSession is raised. Both carry the whole
			// list.
			if (ParameterSetControllers.Any())
			{
				if (ParameterSetControllers.All(psc => psc.IsAvailable))
				{
					NotifyAllParameterSetControllerSyncedToSession(ParameterSetControllers);
				}
				else
				{
					NotifyParameterSetControllerSyncedToSession(ParameterSetControllers);
				}
			}

			// Runs after every sync, so controllers created above can take on the primary
			// session's properties.
			SetParameterPropertiesToPrimaryForEachSession();
		}

		public void SetParameterPropertiesToPrimaryForEachSession()
		{
			if (CompositeSessionContainerController == null)
				return;

			// The configuration is read again on every call.
			SetCompareModeSetting();

			// Properties are copied only in primary compare mode, after a controller has been
			// added since the last pass, and when there are at least two sessions. The flag is
			// cleared either way.
			if (CompareModeIsPrimary && RefreshParameterProperties && CompositeSessionContainerController.CompositeSessions.Count > 1)
			{
				foreach (var compositeSessionController in CompositeSessionContainerController.CompositeSessions)
				{
					SetParameterPropertiesToPrimary(compositeSessionController);
				}
			}

			RefreshParameterProperties = false;
		}

		public void UnlinkParameter(System.Guid linkIdentifier, System.Guid parameterInstanceIdentifier)
		{
			if (LinkedParametersByUniqueId.TryGetValue(linkIdentifier, out var linkedParameters))
			{
				// Null placeholders are skipped, and only the first matching entry is removed.
				var parameterToRemove = linkedParameters.FirstOrDefault(x => x != null && x.InstanceIdentifier.Equals(parameterInstanceIdentifier));

				if (parameterToRemove != null)
				{
					linkedParameters.Remove(parameterToRemove);
					logger.Trace("Removed parameter {0} from link {1}.", parameterInstanceIdentifier, linkIdentifier);

					RemoveLinkIfEmpty(linkIdentifier);

					return;
				}
			}

			// Reached when either the link or the controller is missing.
			logger.Error("Failed to remove parameter {0} from link {1}.", parameterInstanceIdentifier, linkIdentifier);
		}

		protected override void OnDisposeManagedResources()
		{
			// Order of teardown: the sets are unsubscribed and disposed, then the registry, the
			// signal subscriptions and the links are cleared, and finally the session service and
			// container handlers are detached.
			DisposeParameterSetControllers();

			parameterSetControllersByInstanceIdentifier.Clear();
			signalSubscriptions.Dispose();

			LinkedParametersByUniqueId.Clear();

			sessionService.CompositeSessionUnloaded -= SessionServiceCompositeSessionUnloaded;

			if (CompositeSessionContainerController != null)
				UnsubscribeFromCompositeSessionContainerControllerEvents(CompositeSessionContainerController);


			if (ScopeIdentity != null)
			{
				logger.Trace("Disposed ParameterSetProvider for: {0}", ScopeIdentity.Guid);
			}
		}

		internal void AddParameterSetController(IParameterSetController parameterSetController)
		{
			// The same permission and count checks as the Add methods apply here, so a set built
			// by CreateParameterSetControllerFromModel can still be refused.
			if (!CheckCanAddParameter() || !CheckParameterCount())
			{
				return;
			}

			// TryAdd on the instance id is the duplicate guard. A second registration of the same
			// instance logs an error and leaves the list, the subscriptions and the display
			// untouched.
			if (!parameterSetControllersByInstanceIdentifier.TryAdd(parameterSetController.InstanceIdentifier, parameterSetController))
			{
				logger.Error("Failed to add ParameterSetController ({0}) to the ParameterSetProvider as the instance ({1}) was already registered.", parameterSetController.Identifier, parameterSetController.InstanceIdentifier);
				return;
			}

			RegisterEventSubscriptions(parameterSetController);

			lock (parameterSetControllersLock)
			{
				// Copy-on-write append, which leaves earlier snapshots unchanged.
				ParameterSetControllers = new List<IParameterSetController>(ParameterSetControllers) { parameterSetController };

				// The set's model is added to the display only when no model with its Guid is
				// already there. Saved models loaded by Initialise are already in the display, so
				// they are not duplicated.
				if (parameterSetController.Model != null && Display.ParameterSets.All(ps => ps.Guid != parameterSetController.Model.Guid))
				{
					Display.ParameterSets.Add(parameterSetController.Model);
				}
			}

			NotifyParameterSetControllerAdded(parameterSetController);

			NotifyUpdated();
		}

		private bool CheckCanAddParameter()
		{
			if (CanAddParameters)
			{
				return true;
			}

			// Posts a warning status message and logs it. Callers treat false as a quiet refusal
			// and return null or nothing.
			var message = string.Format(PlatformResources.StatusMessageParametersShouldBeInjectedThroughTheTranslationFile, Display.Title);
			signalBus.SendStatusMessage(message, StatusMessageState.Warning);
			logger.Trace($"{message} for {ScopeIdentity.ParentIdentity}:{ScopeIdentity.Identity}.");
			return false;
		}

		private bool CheckForTDiffSingleness(string identifier)
		{
			// Only one set with this identifier may exist; every other identifier passes.
			if (identifier == "TDiff:Internal" && ParameterSetControllers.Any(i => i.Identifier == "TDiff:Internal"))
			{
				return false;
			}

			return true;
		}

		private void CheckInitialised()
		{
			if (!IsInitialised)
			{
				throw new InvalidOperationException($"Attempt to interact with ParameterSetProvider before it has been initialised.");
			}
		}

		private bool CheckParameterCount()
		{
			// Counts non-background sets and allows another only while that count is strictly
			// below the maximum. For example, with a maximum of 3 and three foreground sets, a
			// fourth is refused; background sets are not counted, but they are refused too once
			// the limit is reached.
			var isExceedingMaxParameterSets = ParameterSetControllers.Count(p => !p.IsBackgroundParameter) < maximumNumberOfParameters;
			if (isExceedingMaxParameterSets)
			{
				return true;
			}

			var message = string.Format(
			  PlatformResources.StatusMessageParameterLimitReached,
			  maximumNumberOfParameters,
			  Display.Title);

			signalBus.SendStatusMessage(message, StatusMessageState.Warning);
			logger.Warning("Maximum number of parameters ({0}) for {1}:{2} has been reached", maximumNumberOfParameters, ScopeIdentity.ParentIdentity, ScopeIdentity.Identity);
			return false;
		}

		private void CompositeBatchDataRequest(ICompositeBatchDataRequest request)
		{
			// Hands the batch to the repository. Completion comes back through the callback
			// carried by the request.
			parameterDataRepository.LoadCompositeBatchData(request);
		}

		private void CompositeBatchSampleDataRequest(ICompositeBatchSampleDataRequest request)
		{
			parameterDataRepository.LoadCompositeBatchSampleData(request);
		}

		private IParameterSetController CreateParameterSetControllerFromModel(ParameterSetModel parameterSetModel,
			bool isBackgroundParameter = false)
		{
			if (parameterSetModel == null)
			{
				return null;
			}

			var savedColor = new AtlasColor();
			parameterSetModel?.TryGetValue("Color", out savedColor);
			// Sets created from models are always shown in the browser.
			var parameterSetController = parameterSetControllerFactory.Create(
				parameterSetModel.Identifier,
				parameterSetModel.Name,
				parameterSetModel.ApplicationName,
				ScopeIdentity,
				parameterColorProvider,
				isBackgroundParameter ?
				AtlasColor.Default :
				savedColor,
				parameterSetModel,
				showInBrowser: true,
				requiresColor: !isBackgroundParameter);

			parameterSetController.IsBackgroundParameter = isBackgroundParameter;

			// The set is registered before its controllers are created, so any events it raises
			// while controllers are added reach this provider's handlers.
			AddParameterSetController(parameterSetController);

			if (CompositeSessionContainerController != null)
			{
				// Creates one controller per session in container order. Where the set model has
				// fewer parameter models than sessions, it is grown with clones. The first
				// session's controller is the primary.
				for (var i = 0; i < CompositeSessionContainerController.CompositeSessions.Count; i++)
				{
					var parameterModel = GetOrCreateParameterModelForIndex(parameterSetModel, i);
					var savedColorModel = new AtlasColor();
					parameterModel?.TryGetValue("Color", out savedColorModel);
					var compositeSessionController = CompositeSessionContainerController.CompositeSessions.ElementAt(i);
					// The lookup uses the slot model's identifier rather than the set's
					// identifier.
					var parameter = compositeSessionController.GetParameterByIdentifier(parameterModel.Identifier);
					var parameterController = parameterControllerFactory.Create(
						parameter,
						ScopeIdentity,
						modelController,
						savedColorModel == new AtlasColor() ? parameterSetController.Color : savedColorModel,
						workbook,
						parameterModel,
						parameterSetController);
					parameterController.CompositeSessionKey = compositeSessionController.Key;
					parameterController.IsPrimary = i == 0;
					parameterSetController.AddParameterControllerFromModel(parameterController, CompositeSessionContainerController.CompositeSessions);
				}
			}

			return parameterSetController;
		}

		private void DisposeParameterSetControllers()
		{
			// Takes the current list, then publishes an empty one under the lock, so the teardown
			// below works on sets that readers no longer see.
			var localParameterControllers = ParameterSetControllers;

			lock (parameterSetControllersLock)
			{
				ParameterSetControllers = new List<IParameterSetController>();
			}

			foreach (var parameterSetController in localParameterControllers)
			{
				UnregisterEventSubscriptions(parameterSetController);
				parameterSetController.DisposeParameters();

				// Each set leaves the registry and its display model, matched by Guid, before it
				// is disposed.
				parameterSetControllersByInstanceIdentifier.TryRemove(
					parameterSetController.InstanceIdentifier,
					out var removeParameterSetController);

				var removeIndex = Display.ParameterSets
					.FindIndex(p => p.Guid == removeParameterSetController.Model.Guid);
				if (removeIndex != -1)
				{
					Display.ParameterSets.RemoveAt(removeIndex);
				}

				parameterSetController.Dispose();
			}
		}

		private IParameterSetController FindParameterSetContainingParameter(IParameterController parameter)
		{
			// Matches by instance id, and the first owning set wins.
			return ParameterSetControllers.FirstOrDefault(psc => psc.ParameterControllers.Any(pc => pc.InstanceIdentifier == parameter.InstanceIdentifier));
		}

		private Dictionary<CompositeSessionKey, int> GetIndexedCompositeSessions(IParameterSet parameterSet)
		{
			var parentSession = sessionService.CompositeSessionContainerControllers.FirstOrDefault(x => x.InstanceIdentifier.ToString() == parameterSet.ParentIdentifier);
			return parentSession?.IndexedCompositeSessions;
		}

		private int GetNextSelectedParameterIndex(IReadOnlyList<IParameterSetController> selectedParameterControllers, IList<IParameterSetController> reindexedParameterSetControllers, int processedSelectedParameters = 0, int lastSelectedParameterIndex = 0)
		{
			// find index of last parameter in targetParamSetControllers.
			int currentSelectedParameterIndex = -1;
			for (int i = lastSelectedParameterIndex; i < reindexedParameterSetControllers.Count; i++)
			{
				if (selectedParameterControllers[processedSelectedParameters].InstanceIdentifier == reindexedParameterSetControllers[i].InstanceIdentifier)
				{
					currentSelectedParameterIndex = i;
					break;
				}
			}

			return currentSelectedParameterIndex;
		}

		private static ParameterModel GetOrCreateParameterModelForIndex(ParameterSetModel parameterSetModel, int sessionIndex)
		{
			// Grows the model list until sessionIndex is valid, cloning the first model or, if
			// there is none, creating one from the set's identity. For example, one model and
			// sessionIndex 2 adds two clones and returns the third model.
			while (sessionIndex >= parameterSetModel.Parameters.Count)
			{
				var parameterModel = parameterSetModel.Parameters.FirstOrDefault();
				if (parameterModel == null)
				{
					parameterSetModel.Parameters.Add(new ParameterModel(parameterSetModel.Identifier, parameterSetModel.Name, parameterSetModel.ApplicationName));
				}
				else
				{
					parameterSetModel.Parameters.Add(parameterModel.Clone());
				}
			}

			return parameterSetModel.Parameters[sessionIndex];
		}

		private int GetParameterSetControllerIndex(IParameterSetController parameterSetController)
		{
			// Returns -1 when the published list is not a List; every assignment in this class
			// stores a List.
			if (!(ParameterSetControllers is List<IParameterSetController> paramSetControllerList))
			{
				return -1;
			}

			var index = paramSetControllerList.FindIndex(x => x.InstanceIdentifier == parameterSetController.InstanceIdentifier);
			return index;
		}

		private IReadOnlyList<IParameterController> GetSelectedParameterControllers()
		{
			CheckInitialised();
			// Only the available controllers of each set count here.
			return ParameterSetControllers.SelectMany(c => c.AvailableParameterControllers).Where(c => c.IsSelected).ToList();
		}

		private IReadOnlyList<IParameterController> GetSelectedSessionParameterControllers()
		{
			CheckInitialised();

			var selectedParameterControllers = new List<IParameterController>();
			foreach (var parameterSetController in ParameterSetControllers)
			{
				selectedParameterControllers.AddRange(parameterSetController.ParameterControllers.Where(paramController => paramController.IsSelected));
			}

			return selectedParameterControllers;
		}

		private void HandleCompositeSessionContainerControllerCompositeSessionOrderChanged(object sender, EventArgs e)
		{
			// The sessions changed order, so each set's controllers are rebound to the new slots
			// before listeners are told.
			SynchroniseCompositeSessionContainerParameters();
			ParameterSetControllersReordered?.Invoke(this, new ParameterSetControllersEventArgs(ParameterSetControllers));
		}

		private void HandleCompositeSessionRemoving(object sender, CompositeSessionRemovedEventArgs e)
		{
			// Clears by the session's position in the container, so this depends on the session
			// still being listed when the event fires.
			ClearParametersForCompositeSession(e.CompositeSessionKey, CompositeSessionContainerController.InCompareMode);
		}

		private void HandleParameterControllerAdded(object sender, ParameterControllerEventArgs eventArgs)
		{
			var parameterSetController = (IParameterSetController)sender;

			// An event without a controller still marks the properties for refresh, but it raises
			// no added or updated event.
			if (eventArgs.Parameter != null)
			{
				NotifyParameterControllerAdded(eventArgs.Parameter, parameterSetController);
				NotifyUpdated();
			}

			// Tells the next SetParameterPropertiesToPrimaryForEachSession pass to copy primary
			// properties.
			RefreshParameterProperties = true;
		}

		private void HandleParameterControllerCleared(object sender, ParameterControllerEventArgs eventArgs)
		{
			ParameterControllerCleared?.Invoke(sender, eventArgs);
			NotifyUpdated();
		}

		private void HandleParameterControllerClearing(object sender, ParameterControllerEventArgs eventArgs)
		{
			ParameterControllerClearing?.Invoke(sender, eventArgs);
		}

		private void HandleParameterControllerRemoved(object sender, ParameterControllerEventArgs eventArgs)
		{
			// When the removed controller was selected, the selection events are raised so
			// listeners see the smaller selection.
			if (eventArgs.Parameter.IsSelected)
				HandleParameterControllerSelectedChanged(sender, null);
			ParameterControllerRemoved?.Invoke(sender, eventArgs);
			NotifyUpdated();
		}

		private void HandleParameterControllerRemoving(object sender, ParameterControllerEventArgs eventArgs)
		{
			ParameterControllerRemoving?.Invoke(sender, eventArgs);
		}

		private void HandleParameterControllerSelectedChanged(object sender, ValueChangedEventArgs<bool> e)
		{
			ParameterSetSelectionChanged?.Invoke(this, new ParameterSetControllersEventArgs(GetSelectedParameterSetControllers()));
			ParameterSelectionChanged?.Invoke(this, new ParameterControllersEventArgs(GetSelectedParameterControllers()));
		}

		private void HandleParameterControllerUnderlyingDataSourceChanged(object sender, EventArgs e)
		{
			UnderlyingDataSourceChanged?.Invoke(this, EventArgs.Empty);
		}

		private void LoadParameterSetsFromModel(ICollection<ParameterSetModel> parameterSetModels)
		{
			// An empty model list returns without raising the completion event.
			if (Display == null || !parameterSetModels.Any())
			{
				return;
			}

			// Loops over a copy of the models.
			var parameterSets = parameterSetModels.ToList();
			for (var index = 0; index < parameterSets.Count; index++)
			{
				var parameterSetModel = parameterSets[index];
				CreateParameterSetControllerFromModel(parameterSetModel);
			}

			// The completion event lists every registered set, taken from the dictionary, so its
			// order is not the display order.
			var loadedParameterSetControllers = parameterSetControllersByInstanceIdentifier.Select(x => x.Value).ToList();
			NotifyLoadParameterSetsFromModelCompleted(loadedParameterSetControllers);
		}

		private void NotifyAllParameterSetControllerSyncedToSession(IReadOnlyList<IParameterSetController> parameterSetController)
		{
			var args = new ParameterSetControllersEventArgs(parameterSetController);
			AllParameterSetControllersSyncedToSession?.Invoke(this, args);
		}

		private void NotifyDisplayIndexesRefreshed(int firstIndexChanged)
		{
			var notificationArgs = new ParameterSetControllersIndexChangeEventArgs(parameterSetControllers, firstIndexChanged);
			DisplayIndexesRefreshed?.Invoke(this, notificationArgs);
		}

		private void NotifyLoadCompareSetSessionCompleted(IReadOnlyList<IParameterSetController> loadedParameterSetControllers)
		{
			var args = new ParameterSetControllersEventArgs(loadedParameterSetControllers);
			LoadCompareSetSessionCompleted?.Invoke(this, args);
		}

		private void NotifyLoadParameterSetsFromModelCompleted(IReadOnlyList<IParameterSetController> loadedParameterSetControllers)
		{
			var args = new ParameterSetControllersEventArgs(loadedParameterSetControllers);
			LoadParameterSetsFromModelCompleted?.Invoke(this, args);
		}

		private void NotifyParameterControllerAdded(IParameterController parameterController, IParameterSetController parameterSetController)
		{
			var notificationArgs = new ParameterControllerEventArgs(parameterController, parameterSetController);
			ParameterControllerAdded?.Invoke(this, notificationArgs);
		}

		private void NotifyParameterSetControllerAdded(IParameterSetController parameterSetController)
		{
			var notificationArgs = new ParameterSetControllerEventArgs(parameterSetController);
			ParameterSetControllerAdded?.Invoke(this, notificationArgs);
		}

		private void NotifyParameterSetControllerRemoved(IParameterSetController parameterSetController)
		{
			var notificationArgs = new ParameterSetControllerEventArgs(parameterSetController);
			ParameterSetControllerRemoved?.Invoke(this, notificationArgs);
		}

		private void NotifyParameterSetControllerSyncedToSession(IReadOnlyList<IParameterSetController> parameterSetController)
		{
			var args = new ParameterSetControllersEventArgs(parameterSetController);
			ParameterSetControllerSyncedToSession?.Invoke(this, args);
		}

		/// <summary>
		/// The sync events fire only when isPrimarySession is false and sets exist. The reordered
		/// event fires in every case.
		/// </summary>
		private void NotifyParameterSetControllerSyncedToSession(bool isPrimarySession)
		{
			if (ParameterSetControllers.Any() && !isPrimarySession)
			{
				if (ParameterSetControllers.All(psc => psc.IsAvailable))
				{
					NotifyAllParameterSetControllerSyncedToSession(ParameterSetControllers);
				}
				else
				{
					NotifyParameterSetControllerSyncedToSession(ParameterSetControllers);
				}
			}

			ParameterSetControllersReordered?.Invoke(this, new ParameterSetControllersEventArgs(ParameterSetControllers));
		}

		private void NotifyUpdated()
		{
			Updated?.Invoke(this, EventArgs.Empty);
		}

		private void OnRefreshLinkedParameterDataCompleted(Exception ex, object taskId)
		{
			lock (refreshLinkedParameterDataAsyncTaskIdsLock)
			{
				// An id that is not registered throws before any event is raised. A known id is
				// removed before the completion event, so a handler can start the next refresh
				// with the same id.
				if (!refreshLinkedParameterDataAsyncTaskIds.Contains(taskId))
				{
					throw new InvalidOperationException("Received a RefreshLinkedParameterDataAsync result with an unknown task ID");
				}

				refreshLinkedParameterDataAsyncTaskIds.Remove(taskId);
			}

			SignalRefreshLinkedParameterDataCompleted(ex, taskId);
		}

		private void OnRefreshLinkedParameterSampleDataCompleted(Exception ex, object taskId)
		{
			lock (refreshLinkedParameterSampleDataAsyncTaskIdsLock)
			{
				if (!refreshLinkedParameterSampleDataAsyncTaskIds.Contains(taskId))
				{
					throw new InvalidOperationException("Received a RefreshLinkedParameterSampleDataAsync result with an unknown task ID");
				}

				refreshLinkedParameterSampleDataAsyncTaskIds.Remove(taskId);
			}

			SignalRefreshLinkedParameterSampleDataCompleted(ex, taskId);
		}

		private void RefreshParameterSetController(CompositeSessionContainerKey containerSessionKey, long dataPoint, double axisInterval, bool isLive, IParameterSetController parameterSetController, long startTimestamp, long endTimestamp, int sampleCount)
		{
			// Unavailable sets are left untouched and keep their previous range and settings.
			if (!parameterSetController.IsAvailable)
			{
				return;
			}

			parameterSetController.SampleCount = sampleCount;
			parameterSetController.Start = startTimestamp;
			parameterSetController.End = endTimestamp;
			parameterSetController.Point = dataPoint;
			parameterSetController.AxisInterval = axisInterval;
			parameterSetController.AxisMappingInstance = xAxisMappingInstance;
			// Plain refreshes pass no extra request flags.
			var flags = DataRequestFlags.None;
			parameterSetController.Refresh(containerSessionKey, isLive, flags);
		}

		private void RefreshParameterSetControllerSampleData(CompositeSessionContainerKey containerSessionKey, long dataPoint, bool isLive, double axisInterval, IParameterSetController parameterSetController, long adjustedStartTimestamp, long adjustedEndTimestamp)
		{
			if (!parameterSetController.IsAvailable)
			{
				return;
			}

			parameterSetController.Start = adjustedStartTimestamp;
			parameterSetController.End = adjustedEndTimestamp;
			parameterSetController.Point = dataPoint;
			parameterSetController.AxisInterval = axisInterval;
			parameterSetController.AxisMappingInstance = xAxisMappingInstance;
			var flags = DataRequestFlags.None;
			parameterSetController.RefreshSampleData(containerSessionKey, isLive, flags);
		}

		private void RegisterEventSubscriptions(IParameterSetController parameterSetController)
		{
			logger.Trace("Registering ParameterSetProvider event subscriptions: {0}", ScopeIdentity.Guid);

			// Every handler attached here is detached in UnregisterEventSubscriptions, so the two
			// lists must stay matched.
			parameterSetController.IsSelectedChanged += HandleParameterControllerSelectedChanged;
			parameterSetController.ParameterControllerAdded += HandleParameterControllerAdded;
			parameterSetController.ParameterControllerCleared += HandleParameterControllerCleared;
			parameterSetController.ParameterControllerClearing += HandleParameterControllerClearing;
			parameterSetController.ParameterControllerRemoved += HandleParameterControllerRemoved;
			parameterSetController.ParameterControllerRemoving += HandleParameterControllerRemoving;
			parameterSetController.ParameterControllerUnderlyingDataSourceChanged += HandleParameterControllerUnderlyingDataSourceChanged;
		}

		private void RemoveLinkIfEmpty(System.Guid linkIdentifier)
		{
			if (!LinkedParametersByUniqueId.TryGetValue(linkIdentifier, out var parameterControllers))
			{
				return;
			}

			// A link that still holds entries, including null placeholders, is kept.
			if (parameterControllers.Count > 0)
			{
				return;
			}

			if (LinkedParametersByUniqueId.TryRemove(linkIdentifier, out parameterControllers))
			{
				logger.Trace("Removed parameter link {0} as it was empty.", linkIdentifier);
			}
		}

		private void RemoveParametersForCompositeSession(CompositeSessionKey compositeSessionKey)
		{
			foreach (var parameterSetController in ParameterSetControllers)
			{
				// Loops over a copy of each set's controllers, because removal goes through the
				// set while the loop runs.
				foreach (var parameterController in parameterSetController.ParameterControllers.ToList())
				{
					if (parameterController.CompositeSessionKey.Equals(compositeSessionKey))
					{
						RemoveParameterController(parameterController);
					}
				}
			}
		}

		private void ReorderLinkedParameters(System.Guid linkIdentifier, IReadOnlyList<IParameterController> parameterControllers)
		{
			if (!LinkedParametersByUniqueId.TryGetValue(linkIdentifier, out var parameterControllersLinked))
			{
				return;
			}

			// Overwrites positions from the start and appends any extras; entries beyond the given
			// count stay in place. For example, a link [P,Q,R] reordered with [Q,P] becomes
			// [Q,P,R].
			for (int i = 0; i < parameterControllers.Count; i++)
			{
				if (parameterControllersLinked.Count > i)
				{
					parameterControllersLinked[i] = parameterControllers[i];
				}
				else
				{
					parameterControllersLinked.Add(parameterControllers[i]);
				}
			}
		}

		/// <summary>
		/// Pairs a set model with a display position. Index is settable because
		/// ReorderModelsByIndex reassigns it.
		/// </summary>
		private sealed class ReorderModel
		{
			#region Constructors
			public ReorderModel(int index, ParameterSetModel model)
			{
				Index = index;
				Model = model;
			}
			#endregion

			#region Properties
			public int Index { get; set; }

			public ParameterSetModel Model { get; }
			#endregion
		}

		private List<T> ReorderModelsByIndex<T>(List<ReorderModel> reorderedModels, List<T> targetModels)
		{
			// Sorts the collected positions and hands them back out in the collected order. The
			// models therefore swap among the same slots, and slots that were not touched keep
			// their models.
			var indexes = reorderedModels.OrderBy(x => x.Index).Select(y => y.Index).ToList();
			for (int i = 0; i < indexes.Count; i++)
			{
				reorderedModels[i].Index = indexes[i];
			}

			foreach (var reorderedModel in reorderedModels)
			{
				targetModels[reorderedModel.Index] = (T)Convert.ChangeType(reorderedModel.Model, typeof(T));
			}

			return targetModels;
		}

		private void ReorderParameterSetModels(IEnumerable<IParameterSetController> reorderedParameterSetControllers)
		{
			// Replaces the display list with the sets' models in controller order.
			Display.ParameterSets = reorderedParameterSetControllers.Select(p => p.Model).ToList();
		}

		private bool SelectedParametersAreNextToEachOtherAndTargetIsNextIndex(IReadOnlyList<IParameterSetController> selectedParameterControllers, IList<IParameterSetController> allParameterSetControllers, int targetIndex)
		{
			for (int i = 0; i < allParameterSetControllers.Count; i++)
			{
				if (selectedParameterControllers[0].InstanceIdentifier == allParameterSetControllers[i].InstanceIdentifier)
				{
					// Assumes the selected sets form a block that starts at the first selected
					// one. It checks that the last selected set sits where that block would end
					// and that the block ends right before targetIndex. For example, with B and C
					// selected in [A,B,C,D], targetIndex 3 gives lastSelectedIndex 2 and the
					// result true.
					var lastSelectedIndex = i + selectedParameterControllers.Count - 1;
					var nextIndexAfterTargetIsNextIndex = lastSelectedIndex == targetIndex - 1;

					return selectedParameterControllers[selectedParameterControllers.Count - 1].InstanceIdentifier == allParameterSetControllers[lastSelectedIndex].InstanceIdentifier
					&&
					// the target index needs to be one object after the last selected param index - if not this is a single  element move to the next index = 1.
					nextIndexAfterTargetIsNextIndex;
				}
			}

			// Returns false when the first selected set is not found.
			return false;
		}

		/// <summary>
		/// The per-request callbacks of batch members are ignored, and the batch reports completion
		/// once through its own callback.
		/// </summary>
		private static readonly Action<Exception, object> DoNothingOnIndividualCompositeDataRequestCompleted = (_, __) => { };
		#endregion

		private static IParameter GetParameterIfHidden(
			IParameter parameter,
			IParameterSetController parameterSetController,
			ICompositeSessionController compositeSessionController)
		{
			// Only a null result for a set hidden from the browser triggers the fallback to the
			// first session controller's parameter, looked up by the set's own identifier.
			if (parameter == null && !parameterSetController.ShowInBrowser)
			{
				parameter = compositeSessionController.SessionControllers.FirstOrDefault()?.GetParameter(parameterSetController.Identifier);
			}

			return parameter;
		}

		private void SessionServiceCompositeSessionUnloaded(object sender, CompositeSessionRemovedEventArgs e)
		{
			// Removes link entries whose controller belongs to the unloaded session. Links left
			// empty stay registered here.
			foreach (var linkedParams in LinkedParametersByUniqueId)
			{
				var paramList = linkedParams.Value;
				if (paramList == null)
				{
					continue;
				}

				paramList.RemoveAll(x => x?.CompositeSessionKey == e.CompositeSessionKey);
			}
		}

		private void SignalRefreshLinkedParameterDataCompleted(Exception ex, object taskId)
		{
			// The cancelled argument is false, ex carries any failure, and taskId is passed as the
			// user state.
			var args = new AsyncCompletedEventArgs(ex, false, taskId);
			RefreshLinkedParameterDataCompleted?.Invoke(this, args);
		}

		private void SignalRefreshLinkedParameterSampleDataCompleted(Exception ex, object taskId)
		{
			var args = new AsyncCompletedEventArgs(ex, false, taskId);
			RefreshLinkedParameterSampleDataCompleted?.Invoke(this, args);
		}

		private void SubscribeToCompositeSessionContainerControllerEvents(ICompositeSessionContainerController compositeSessionContainerController)
		{
			// Each handler attached here is detached in
			// UnsubscribeFromCompositeSessionContainerControllerEvents.
			compositeSessionContainerController.CompositeSessionOrderChanged += HandleCompositeSessionContainerControllerCompositeSessionOrderChanged;
			compositeSessionContainerController.CompositeSessionRemoving += HandleCompositeSessionRemoving;
			compositeSessionContainerController.ParameterPropertiesSetToDefault += HandleSetParameterPropertiesToDefaultOnLoading;
			compositeSessionContainerController.ParameterPropertiesSetToPrimary += HandleSetParameterPropertiesToPrimaryOnLoading;
		}

		private void UnlinkAllParameters(System.Guid linkIdentifier)
		{
			if (!LinkedParametersByUniqueId.TryGetValue(linkIdentifier, out var parameterControllers))
			{
				return;
			}

			// Walks a copy of the list. Null placeholders are dropped directly and other entries
			// go through UnlinkParameter; the final RemoveLinkIfEmpty covers a link that held only
			// nulls.
			foreach (var p in parameterControllers.ToList())
			{
				if (p == null)
				{
					parameterControllers.Remove(p);
					continue;
				}

				UnlinkParameter(linkIdentifier, p.InstanceIdentifier);
			}

			RemoveLinkIfEmpty(linkIdentifier);
		}

		private void UnregisterEventSubscriptions(IParameterSetController parameterSetController)
		{
			logger.Trace("Unregistering ParameterSetProvider event subscriptions: {0}", ScopeIdentity.Guid);

			parameterSetController.IsSelectedChanged -= HandleParameterControllerSelectedChanged;
			parameterSetController.ParameterControllerAdded -= HandleParameterControllerAdded;
			parameterSetController.ParameterControllerCleared -= HandleParameterControllerCleared;
			parameterSetController.ParameterControllerClearing -= HandleParameterControllerClearing;
			parameterSetController.ParameterControllerRemoved -= HandleParameterControllerRemoved;
			parameterSetController.ParameterControllerRemoving -= HandleParameterControllerRemoving;
			parameterSetController.ParameterControllerUnderlyingDataSourceChanged -= HandleParameterControllerUnderlyingDataSourceChanged;
		}

		private void UnsubscribeFromCompositeSessionContainerControllerEvents(ICompositeSessionContainerController compositeSessionContainerController)
		{
			compositeSessionContainerController.CompositeSessionOrderChanged -= HandleCompositeSessionContainerControllerCompositeSessionOrderChanged;
			compositeSessionContainerController.CompositeSessionRemoving -= HandleCompositeSessionRemoving;
			compositeSessionContainerController.ParameterPropertiesSetToDefault -= HandleSetParameterPropertiesToDefaultOnLoading;
			compositeSessionContainerController.ParameterPropertiesSetToPrimary -= HandleSetParameterPropertiesToPrimaryOnLoading;
		}

		/* MANUALLY COMPARE MODE RELATED METHODS */
		private void AddAndSynchroniseNewParameterController(
			ParameterModel newParameterModel,
			IParameterSetController parameterSetController,
			ICompositeSessionController compositeSessionController,
			IParameter parameter)
		{
			// Adds the model to the set's saved model first. It then creates the session's
			// controller from that model, using the model's saved colour or the set's colour, and
			// synchronises the controller with the session parameter.
			parameterSetController.Model?.Parameters?.Add(newParameterModel);

			var savedColor = new AtlasColor();
			newParameterModel?.TryGetValue("Color", out savedColor);
			var parameterController = parameterControllerFactory.Create(
				parameter,
				ScopeIdentity,
				modelController,
				savedColor == new AtlasColor() ? parameterSetController.Color : savedColor,
				workbook,
				newParameterModel,
				parameterSetController);
			parameterController.CompositeSessionKey = compositeSessionController.Key;

			parameterSetController.AddParameterControllerFromModel(parameterController, CompositeSessionContainerController.CompositeSessions);
			parameterController.SynchroniseParameter(parameter, parameterController.Model.Color);
		}

		private void HandleSetParameterPropertiesToDefaultOnLoading(object sender, CompositeSessionControllerEventArgs eventArgs)
		{
			// Sessions that are not in the attached container are ignored.
			var session = CompositeSessionContainerController?.CompositeSessions.FirstOrDefault(cs => cs.Key == eventArgs.CompositeSessionController.Key);
			if (session == null)
				return;

			var refreshForPrimarySession = false;
			foreach (var parameterSetController in ParameterSetControllers)
			{
				// refreshForPrimarySession is overwritten for every set, so the value passed to
				// the notification after the loop comes from the last set.
				refreshForPrimarySession = parameterSetController.ParameterControllers
					.Any(p => p.CompositeSessionKey == eventArgs.CompositeSessionController.Key && p.IsPrimary);

				if (!refreshForPrimarySession)
				{
					// For each set with no primary controller in this session, the session's
					// controller and model are replaced by a fresh model built from the set's
					// identity, which carries no saved properties.
					var identifier = parameterSetController.IsMapped ? parameterSetController.Model.Identifier : parameterSetController.Identifier;
					var parameter1 = eventArgs.CompositeSessionController.GetParameterByIdentifier(identifier);
					parameter1 = GetParameterIfHidden(parameter1, parameterSetController, eventArgs.CompositeSessionController);

					RemoveParameterFromSession(eventArgs.CompositeSessionController, parameterSetController);
					var newParameterModel1 = new ParameterModel(
					   parameterSetController.Model.Identifier,
					   parameterSetController.Model.Name,
					   parameterSetController.Model.ApplicationName
					   );

					AddAndSynchroniseNewParameterController(newParameterModel1, parameterSetController, eventArgs.CompositeSessionController, parameter1);
				}
			}

			NotifyParameterSetControllerSyncedToSession(refreshForPrimarySession);
		}

		private void HandleSetParameterPropertiesToPrimaryOnLoading(
			object sender,
			CompositeSessionControllerEventArgs eventArgs)
		{
			// Defers to the gated pass, so nothing changes unless the compare-mode and refresh
			// conditions hold.
			SetParameterPropertiesToPrimaryForEachSession();
		}

		private void SetParameterPropertiesToPrimary(ICompositeSessionController compositeSessionController)
		{
			var session = CompositeSessionContainerController?.CompositeSessions.FirstOrDefault(cs => cs.Key == compositeSessionController.Key);
			if (session == null)
				return;

			var refreshForPrimarySession = false;
			foreach (var parameterSetController in ParameterSetControllers)
			{
				refreshForPrimarySession = parameterSetController.ParameterControllers
					.Any(p => p.CompositeSessionKey == compositeSessionController.Key && p.IsPrimary);

				// Sets whose primary controller belongs to this session are left alone. For the
				// others, the session's controller is replaced by one built from a clone of the
				// primary controller's model.
				if (!refreshForPrimarySession)
				{
					var identifier = parameterSetController.IsMapped ? parameterSetController.Model.Identifier : parameterSetController.Identifier;
					var parameter1 = compositeSessionController.GetParameterByIdentifier(identifier);
					parameter1 = GetParameterIfHidden(parameter1, parameterSetController, compositeSessionController);

					RemoveParameterFromSession(compositeSessionController, parameterSetController);

					// clone the parameter model of the primary parameter controller
					var addNewParameterModel = parameterSetController.ParameterControllers
						.FirstOrDefault(p => p.IsPrimary)?.Model;

					// With no primary controller, no replacement is created, so the set is left
					// without a controller for this session.
					if (addNewParameterModel != null)
					{
						var newParameterModel = addNewParameterModel.Clone();
						AddAndSynchroniseNewParameterController(newParameterModel, parameterSetController, compositeSessionController, parameter1);
					}

					// Then drops saved models that no controller uses, keeping the set's model
					// list in step with its controllers.
					RemoveUnneededParameterModels(parameterSetController);
				}
			}

			NotifyParameterSetControllerSyncedToSession(refreshForPrimarySession);
		}

		private void SetCompareModeSetting()
		{
			configurationService.TryGetStringValue(
				PlatformResources.ConfigurationGeneral,
				PlatformResources.ConfigurationSubCategoryData,
				PlatformResources.ParameterPropertiesCompareModeText,
				out var mappedXAxisText);

			CompareModeIsPrimary = Enum.TryParse<CompareModeSettings>(mappedXAxisText, out var parsedSetting)
				   && parsedSetting == CompareModeSettings.PrimarySession;
		}

		private static void RemoveParameterFromSession(ICompositeSessionController compositeSessionController,
				IParameterSetController parameterSetController)
		{
			// Only the first controller bound to the session is removed, together with its model
			// matched by Guid. The model is removed before the controller.
			var paramControllerToRemove = parameterSetController.ParameterControllers
							.FirstOrDefault(p => p.CompositeSessionKey == compositeSessionController.Key);

			if (paramControllerToRemove != null)
			{
				var paramModelToRemove = parameterSetController.Model.Parameters
					.FirstOrDefault(p => p.Guid == paramControllerToRemove.Model.Guid);

				if (paramModelToRemove != null)
				{
					parameterSetController.Model.Parameters.Remove(paramModelToRemove);
				}

				parameterSetController.RemoveParameterController(paramControllerToRemove.InstanceIdentifier);
			}
		}

		private static void RemoveUnneededParameterModels(IParameterSetController parameterSetController)
		{
			// remove any unused ParameterModels
			var parameterModelGuids = parameterSetController.ParameterControllers
				.Select(p => p.Model).Select(q => q.Guid).ToList();
			// Keeps only the models whose Guid belongs to a current controller. For example,
			// models G1, G2 and G3 with controllers on G1 and G3 leave G1 and G3.
			parameterSetController.Model.Parameters.RemoveAll(p => !parameterModelGuids.Contains(p.Guid));
		}
	}
}
