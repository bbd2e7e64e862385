using RENVINIX.Atlas.Api.AxisMapping;
using RENVINIX.Atlas.Api.Core;
using RENVINIX.Atlas.Api.Core.Sessions;
using RENVINIX.Atlas.Api.Core.System;
using RENVINIX.Atlas.Api.Data.Request;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Model;
using SELNEVO.Core;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace RENVINIX.Atlas.Api.Data.Parameters
{
	/// <summary>
	/// Contract for the object that owns a display's parameter set controllers and keeps them in
	/// step with the composite session container, the selection and the links. It is also
	/// disposable and reports its own disposal, so holders can drop it when it goes.
	/// </summary>
	public interface IParameterSetProvider : IDisposable, INotifyOfDisposal
	{
		/// <summary>
		/// All parameter set controllers synced to session.
		/// </summary>
		event EventHandler<ParameterSetControllersEventArgs> AllParameterSetControllersSyncedToSession;
		/// <summary>
		/// Display indexes refreshed event.
		/// </summary>
		event EventHandler<ParameterSetControllersIndexChangeEventArgs> DisplayIndexesRefreshed;

		/// <summary>
		/// Load compare session complete event.
		/// </summary>
		event EventHandler<ParameterSetControllersEventArgs> LoadCompareSetSessionCompleted;

		/// <summary>
		/// Load parameter sets from model complete event.
		/// </summary>
		event EventHandler<ParameterSetControllersEventArgs> LoadParameterSetsFromModelCompleted;

		/// <summary>
		/// Occurs when a parameter controller is added.
		/// The new parameter controller instance is accessible via the EventArgs.
		/// </summary>
		event EventHandler<ParameterControllerEventArgs> ParameterControllerAdded;

		/// <summary>
		/// Occurs when parameter controllers are cleared.
		/// </summary>
		event EventHandler<ParameterControllerEventArgs> ParameterControllerCleared;

		/// <summary>
		/// Occurs when parameter controllers are clearing.
		/// </summary>
		event EventHandler<ParameterControllerEventArgs> ParameterControllerClearing;

		/// <summary>
		/// Occurs when a parameter controller is removed.
		/// The removed parameter instance is accessible via the EventArgs.
		/// </summary>
		event EventHandler<ParameterControllerEventArgs> ParameterControllerRemoved;

		/// <summary>
		/// Occurs when a parameter controller is removing.
		/// The removed parameter instance is accessible via the EventArgs.
		/// </summary>
		event EventHandler<ParameterControllerEventArgs> ParameterControllerRemoving;

		/// <summary>
		/// Occurs when a parameter controller's selection status has changed.
		/// </summary>
		event EventHandler<ParameterControllersEventArgs> ParameterSelectionChanged;

		/// <summary>
		/// Occurs when a parameter set controller is added.
		/// The new parameter set controller instance is accessible via the EventArgs.
		/// </summary>
		event EventHandler<ParameterSetControllerEventArgs> ParameterSetControllerAdded;

		/// <summary>
		/// Occurs when a parameter set controller is removed.
		/// The removed parameter set controller instance is accessible via the EventArgs.
		/// </summary>
		event EventHandler<ParameterSetControllerEventArgs> ParameterSetControllerRemoved;

		/// <summary>
		/// Occurs when the parameter sets' order is changed.
		/// </summary>
		event EventHandler<ParameterSetControllersEventArgs> ParameterSetControllersReordered;

		/// <summary>
		/// Occurs when a parameter set is synchronized to session.
		/// </summary>
		event EventHandler<ParameterSetControllersEventArgs> ParameterSetControllerSyncedToSession;

		/// <summary>
		/// Occurs when leader switch or parameter set controllers add/remove.
		/// Used to reorder displayed parameters.
		/// </summary>
		event EventHandler<ParameterSetControllersEventArgs> ParameterSetSelectionChanged;

		/// <summary>
		/// Occurs when the links are synced.
		/// </summary>
		event EventHandler<AsyncCompletedEventArgs> RefreshLinkedParameterDataCompleted;

		/// <summary>
		/// Occurs when the sample links are synced.
		/// </summary>
		event EventHandler<AsyncCompletedEventArgs> RefreshLinkedParameterSampleDataCompleted;

		/// <summary>
		/// Occurs when a parameter controller's session selection status has changed.
		/// </summary>
		event EventHandler<ParameterControllersEventArgs> SessionParameterSelectionChanged;

		/// <summary>
		/// Fired when the underlying data source with the parameter set provider was changed.
		/// </summary>
		event EventHandler UnderlyingDataSourceChanged;

		/// <summary>
		/// Fired to notify listeners of a change to this instance.
		/// </summary>
		event EventHandler Updated;

		/// <summary>
		/// Gets the available parameters.
		/// </summary>
		IReadOnlyList<IParameterController> AvailableParameterControllers { get; }

		/// <summary>
		/// Gets the available parameters.
		/// </summary>
		IReadOnlyList<IParameterController> AvailablePrimaryParameterControllers { get; }

		/// <summary>
		/// Gets or sets a value indicating whether the user is allowed to add parameters to the panel.
		/// </summary>
		bool CanAddParameters { get; set; }

		/// <summary>
		/// Gets or sets the composite element's collection instance.
		/// </summary>
		ICompositeSessionContainerController CompositeSessionContainerController { get; set; }

		/// <summary>
		/// Gets or sets the composite session controller container instance identifier.
		/// </summary>
		CompositeSessionContainerIdentifier CompositeSessionControllerContainerInstanceIdentifier { get; set; }

		/// <summary>
		/// Gets a value indicating whether there are any parameters.
		/// </summary>
		bool IsEmpty { get; }

		/// <summary>
		/// Gets a value indicating whether the parameter set provider is initialised.
		/// </summary>
		bool IsInitialised { get; }

		/// <summary>
		/// Gets or sets the maximum number of parameters allowed for the panel.
		/// </summary>
		int MaximumNumberOfParameters { get; set; }

		/// <summary>
		/// Gets the parameter set controllers.
		/// </summary>
		IReadOnlyList<IParameterSetController> ParameterSetControllers { get; }

		/// <summary>
		/// Gets or sets the sample mode.
		/// </summary>
		SampleMode SampleMode { get; set; }

		/// <summary>
		/// Gets the scope identifier for this instance.
		/// </summary>
		IScopeIdentity ScopeIdentity { get; }

		/// <summary>
		/// Adds a parameter and creates a new parameter set controller that contains it.
		/// </summary>
		/// <param name="parameter">The new parameter instance.</param>		
		IParameterSetController AddParameter(IParameter parameter);

		/// <summary>
		/// Adds a parameter and creates a new parameter set controller that contains it.
		/// </summary>
		/// <param name="parameter">The new parameter instance.</param>
		/// <param name="isBackgroundParameter">Flag to indicate if a background parameter is to be added or not.</param>
		/// <returns>The new parameter set controller instance or null if not added.</returns>
		IParameterSetController AddParameter(IParameter parameter, bool isBackgroundParameter);

		/// <summary>Adds a parameter set and a matching parameter set controller.</summary>
		/// <param name="parameterSet">The parameter set to add (& the instances of IParameter it contains).</param>
		/// <param name="parameterSetModel">The parameter set model to add (& the instances of IParameter it contains)</param>
		/// <returns>The new parameter set controller created for the parameter set.</returns>
		IParameterSetController AddParameterSet(IParameterSet parameterSet, ParameterSetModel parameterSetModel = null, bool isBackgroundParameter = false);

		/// <summary>Adds a parameter set and a matching parameter set controller.</summary>
		/// <returns>The new parameter set controller created for the parameter set.</returns>
		IParameterSetController AddParameterSet(ParameterSetModel parameterSetModel);
		/// <summary>
		/// Add the parameter sets into the panel.
		/// </summary>
		/// <param name="parameterSets">Sets to be added to the data.</param>
		void AddParameterSets(IEnumerable<IParameterSet> parameterSets);
		/// <summary>
		/// Add the parameter set models into the panel.
		/// </summary>
		/// <param name="parameterSets">Sets to be added to the data.</param>
		void AddParameterSets(IEnumerable<ParameterSetModel> parameterSets);

		/// <summary>
		/// Add the parameter sets into the panel at the specified index.
		/// </summary>
		/// <param name="parameterSets">Sets to be added to the data.</param>
		/// <param name="targetIndex">The index to add parameter sets into.</param>
		void AddParameterSets(IEnumerable<IParameterSet> parameterSets, int targetIndex);

		/// <summary>
		/// Add the parameter sets into the panel at the specified index.
		/// </summary>
		/// <param name="parameterSets">Sets to be added to the data.</param>
		/// <param name="targetIndex">The index to add parameter sets into.</param>
		void AddParameterSets(IEnumerable<ParameterSetModel> parameterSets, int targetIndex);

		/// <summary>
		/// Clear all parameter sets from the panel.
		/// </summary>
		void ClearParameterSets();

		/// <summary>
		/// Clear parameter sets for a composite session yet to be loaded.
		/// </summary>
		/// <param name="compositeSessionKey">The composite session key.</param>
		/// <param name="inCompareMode">Flag indicated if display is in compare mode.</param>
		void ClearParametersForCompositeSession(CompositeSessionKey compositeSessionKey, bool inCompareMode);

		/// <summary>
		/// Clears the underlying parameter data source without disposing of the model.
		/// </summary>
		/// <param name="parameterController">The parameter controller.</param>
		void ClearUnderlyingParameter(IParameterController parameterController);

		/// <summary>
		/// Deselect all selected parameters.
		/// </summary>
		void DeselectSelectedParameters();

		/// <summary>
		/// Gets the parent parameter set controller of the given parameter controller.
		/// </summary>
		/// <param name="parameterController">The parameter controller.</param>
		/// <returns>the parent parameter set controller or null</returns>
		IParameterSetController GetParentParameterSetController(IParameterController parameterController);

		/// <summary>
		/// Gets all parameter set controllers with selected parameters.
		/// </summary>
		IReadOnlyList<IParameterSetController> GetParameterSetControllersWithSelectedParameterControllers();

		/// <summary>
		/// Gets the selected parameter instances.
		/// </summary>
		IReadOnlyList<IParameterController> GetSelectedParameters();

		/// <summary>
		/// Gets the selected parameter set controllers.
		/// </summary>
		IReadOnlyList<IParameterSetController> GetSelectedParameterSetControllers();

		/// <summary>
		/// Initialises the parameter sets from the workbook model.
		/// </summary>		
		/// <param name="scopeIdentity">The scope identity.</param>
		/// <param name="workbook">The workbook the parameter is associated to.</param>
		/// <param name="display">The display the parameter is associated to.</param>
		void Initialise(IScopeIdentity scopeIdentity, Workbook workbook, Display display);

		/// <summary>
		/// Initialises the parameter sets from the workbook model.
		/// </summary>		
		/// <param name="scopeIdentity">The scope identity.</param>
		/// <param name="workbook">The workbook the parameter is associated to.</param>
		/// <param name="display">The display the parameter is associated to.</param>
		/// <param name="force">True to force re-initialization.</param>
		void Initialise(IScopeIdentity scopeIdentity, Workbook workbook, Display display, bool force);

		/// <summary>
		/// Link a parameter into a parameter set.
		/// </summary>
		/// <param name="linkIdentifier">The identifier of the linked parameters.</param>
		/// <param name="parameterController">Parameter controller for the parameter to be linked.</param>
		/// <param name="targetIndex">Index to insert parameters to.</param>
		void LinkParameter(Guid linkIdentifier, IParameterController parameterController, int targetIndex);

		/// <summary>
		/// Move the selected parameters to a different position within the list.
		/// </summary>
		/// <param name="insertIndex">The position the parameter is to be inserted at.</param>
		void MoveSelectedParameters(int insertIndex);

		/// <summary>
		/// Process parameter sets when a session is unloaded.
		/// </summary>
		/// <param name="compositeSessionKey">The composite session key.</param>
		void ProcessParameterSetsForSessionUnload(CompositeSessionKey compositeSessionKey);

		/// <summary>
		/// Update all linked parameters.
		/// </summary>
		void RefreshCalculatedParameters();
		/// <summary>
		/// Refreshes the data for the parameter sets
		/// </summary>
		/// <param name="containerSessionKey">Composite element session key</param>
		/// <param name="dataRange">The data range to retrieve for each.</param>
		/// <param name="dataPoint">The current data point. Used to determine the sample count for each parameter.</param>
		/// <param name="sampleCount">The number of samples to retrieve for each parameter.</param>
		/// <param name="axisInterval">The current axis interval.</param>
		/// <param name="isLive">True if this is being triggered by a live display. Used for setting the axis parameters during a data request and the wash-out flag</param>
		/// <param name="parameterSetController">The specific controller to update</param>
		void RefreshCompositeData(CompositeSessionContainerKey containerSessionKey, IDataRange dataRange, long dataPoint, int sampleCount, double axisInterval, bool isLive, IParameterSetController parameterSetController = null);
		/// <summary>
		/// Refreshes the data for the parameter sets for sample mode
		/// </summary>
		/// <param name="containerSessionKey">Composite element session key</param>
		/// <param name="dataRange">The potential data range for the display. Used to limit the sample count range, if needed.</param>
		/// <param name="dataPoint">The current data point. Used to determine the sample count for each parameter.</param>
		/// <param name="axisInterval">The current axis interval.</param>
		/// <param name="isLive">True if this is being triggered by a live display. Used for setting the axis parameters during a data request and the wash-out flag</param>
		/// <param name="parameterSetController">The specific controller to update</param>
		void RefreshCompositeSampleData(CompositeSessionContainerKey containerSessionKey, IDataRange dataRange, long dataPoint, double axisInterval, bool isLive, IParameterSetController parameterSetController = null);
		/// <summary>
		/// Refreshes the data for the all the parameter. Will make the data request asynchronously on a background thread and fire the RefreshLinkedParameterDataCompleted event when done.
		/// </summary>
		/// <param name="dataRange">The data range to retrieve for each.</param>
		/// <param name="sampleCountByLinkId">The number of samples to retrieve for each parameter.</param>
		/// <param name="batchDataResultContainersByLinkId">Containers to store the results of the data request</param>
		/// <param name="compositeSessionContainerKey">The composite session container</param>
		/// <param name="isLive">True if the data is live</param>
		/// <param name="taskId">The task identifier for this data request</param>
		void RefreshLinkedParameterDataAsync(IDataRange dataRange, IDictionary<Guid, int> sampleCountByLinkId, IDictionary<Guid, IBatchSampleDataResultContainer> batchDataResultContainersByLinkId, CompositeSessionContainerKey compositeSessionContainerKey, bool isLive, object taskId);
		/// <summary>
		/// Refresh the data for the all the parameters for sample mode. Will make the data request asynchronously on a background thread and fire the RefreshLinkedParameterSampleDataCompleted event when done.
		/// </summary>
		/// <param name="dataRange">The potential data range for the display. Used to limit the sample count range.</param>
		/// <param name="parameterSetLinksByPrimaryParameterSetId">The collection of parameter links (including this one)</param>
		/// <param name="batchSampleDataResultContainersByLinkId">Containers to store the results of the data request</param>
		/// <param name="compositeSessionContainerKey">The composite session container</param>
		/// <param name="isLive">True if the data is live</param>
		/// <param name="taskId">The task identifier for this data request</param>
		void RefreshLinkedParameterSampleDataAsync(IDataRange dataRange, IDictionary<Guid, IParameterSetControllerLinkCollection> parameterSetLinksByPrimaryParameterSetId, IDictionary<Guid, IBatchSampleDataResultContainer> batchSampleDataResultContainersByLinkId, CompositeSessionContainerKey compositeSessionContainerKey, bool isLive, object taskId);

		/// <summary>
		/// Refresh the link by linking the specified parameter controllers into the links set
		/// </summary>
		/// <param name="linkIdentifier">The guid link identifier for this set of parameters.</param>
		/// <param name="parameterControllers">The parameter controllers.</param>
		void RefreshLinkParameters(Guid linkIdentifier, IEnumerable<IParameterController> parameterControllers);

		/// <summary>
		/// Refresh the selected parameter controllers
		/// </summary>
		void RefreshSelectedParameterControllers();

		/// <summary>
		/// Removes the parameter controller from within the parameter set controller. If no parameter controllers remain, the parameter set controller is removed from the appropriate parameter group.
		/// </summary>
		/// <param name="parameterController">The parameter controller instance.</param>
		/// <param name="removeModel">True to remove the model too.</param>
		/// <returns>True if the parameter set controller was removed</returns>
		bool RemoveParameterController(IParameterController parameterController, bool removeModel = false);

		/// <summary>
		/// Remove the parameter set controller for the given parameter by id.
		/// </summary>
		/// <param name="parameterIdentifier">The unique identifier of the parameter.</param>
		/// <returns>True if remove was successful</returns>
		bool RemoveParameterSetController(string parameterIdentifier);

		/// <summary>
		/// Remove the given parameter set controller.
		/// </summary>
		/// <param name="parameterSetController">The parameter set controller to remove.</param>
		/// <returns>True if remove was successful</returns>
		bool RemoveParameterSetController(IParameterSetController parameterSetController);

		/// <summary>
		/// Remove the given parameter set controller if the set has no parameter controllers.
		/// </summary>
		/// <param name="parameterSetController">The parameter set controller to remove.</param>
		/// <param name="removeModel">True to remove the model too.</param>
		/// <returns>True if remove was successful</returns>
		bool RemoveParameterSetControllerIfEmpty(IParameterSetController parameterSetController, bool removeModel = false);

		/// <summary>
		/// Removes the selected parameters.
		/// </summary>
		void RemoveSelectedParameters();

		/// <summary>
		/// Reorder the parameters within the controller.
		/// </summary>
		/// <param name="targetParameterSetController">The parameter set containing the parameter controllers to be reordered.</param>
		/// <param name="newIndex">New index value to be used.</param>
		void ReorderParameters(IParameterSetController targetParameterSetController, int newIndex);

		/// <summary>
		/// Reorder the parameters within a link.
		/// </summary>
		/// <param name="linkedParametersUniqueId">The unique identifier of the linked parameters.</param>
		/// <param name="parameterControllers">The parameter controllers to reorder.</param>
		void ReorderParameters(Guid linkedParametersUniqueId, IReadOnlyList<IParameterController> parameterControllers);

		/// <summary>
		/// Reorder parameter set models based on parameter controllers provided.
		/// </summary>
		/// <param name="parameterControllers">Set of parameter controllers to be reordered.</param>
		void ReorderParameterSetModels(IEnumerable<IParameterController> parameterControllers);

		/// <summary>
		/// Select a range of parameters on session or local level dependant on mode.
		/// </summary>
		void SelectParameters(IReadOnlyCollection<Guid> parameterInstanceIdentifiers, ParameterSelectionMode mode);

		/// <summary>
		/// Set a composite session enabled or disabled.
		/// </summary>
		/// <param name="compositeSessionKey">The composite session key.</param>
		/// <param name="isEnabled">Flag to set session enabled.</param>
		void SetCompositeSessionEnabled(CompositeSessionKey compositeSessionKey, bool isEnabled);

		/// <summary>
		/// Sets the XAxisMappingInstance.
		/// </summary>
		/// <param name="newXAxisMappingInstance">The new instance.</param>
		void SetXAxisMappingInstance(IXAxisMappingInstance newXAxisMappingInstance);

		/// <summary>
		/// Synchronize composite session container parameter sets and parameter controllers
		/// </summary>
		void SynchroniseCompositeSessionContainerParameters();

		/// <summary>
		/// Unlink a parameter from a parameter set.
		/// </summary>
		/// <param name="linkIdentifier">The identifier of the linked parameters.</param>
		/// <param name="parameterInstanceIdentifier">Unique instance identifier of the parameter to be unlinked.</param>
		void UnlinkParameter(Guid linkIdentifier, Guid parameterInstanceIdentifier);

		/// <summary>
		/// Set the parameter properties for each session to the primary.
		/// </summary>
		void SetParameterPropertiesToPrimaryForEachSession();
	}
}
