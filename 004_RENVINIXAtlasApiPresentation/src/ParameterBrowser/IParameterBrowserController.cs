using System;
using System.Collections.Generic;
using RENVINIX.Atlas.Api.Core;
using RENVINIX.Atlas.Api.Data.Parameters;
using RENVINIX.Atlas.Api.Data.Sessions;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Api.Presentation.ParameterBrowser
{
    /// <summary>
    /// Represents a controller which manages the parameter browser data.
    /// </summary>
    public interface IParameterBrowserController : IDisposable
    {
        /// <summary>
        /// Occurs when the filtered parameters changed.
        /// </summary>
        event EventHandler FilteredParametersChanged;

        /// <summary>
        /// Occurs when the parameter groups synchronised.
        /// </summary>
        event EventHandler ParameterGroupsSynchronised;

        /// <summary>
        /// Occurs when the parameters refreshed.
        /// </summary>
        event EventHandler ParametersRefreshed;

        /// <summary>
        /// Occurs when the parameter type filter changed.
        /// </summary>
        event EventHandler ParameterTypeFilterChanged;

        /// <summary>
        /// Occurs when the controller is refreshed.
        /// </summary>
        event EventHandler<ParameterBrowserRefreshEventArgs> Refreshed;

        /// <summary>
        /// Occurs when the selected composite session container controller changed.
        /// </summary>
        event EventHandler SelectedCompositeSessionContainerControllerChanged;

        /// <summary>
        /// Occurs when the selected composite session controller changed.
        /// </summary>
        event EventHandler SelectedCompositeSessionControllerChanged;

        /// <summary>
        /// Occurs when the selected parameter group changed.
        /// </summary>
        event EventHandler SelectedParameterGroupChanged;

        /// <summary>
        /// Occurs when the selected parameter presenter instance changed.
        /// </summary>
        event EventHandler SelectedParameterPresenterInstanceChanged;

        /// <summary>
        /// Gets the filtered parameters.
        /// </summary>
        IReadOnlyList<IParameterSet> FilteredParameters { get; }

        /// <summary>
        /// Gets or sets the filter text.
        /// </summary>
        string FilterText { get; set; }

        /// <summary>
        /// Gets the parameter groups.
        /// </summary>
        IReadOnlyList<IParameterGroup> ParameterGroups { get; }

        /// <summary>
        /// Refreshes the controller.
        /// </summary>
        void Refresh();

        /// <summary>
        /// Gets the selected composite session container controller.
        /// </summary>
        ICompositeSessionContainerController SelectedCompositeSessionContainerController { get; }

        /// <summary>
        /// Gets or sets the selected composite session controller.
        /// </summary>
        ICompositeSessionController SelectedCompositeSessionController { get; set; }

        /// <summary>
        /// Gets or sets the selected parameter group.
        /// </summary>
        IParameterGroup SelectedParameterGroup { get; set; }

        /// <summary>
        /// Gets the selected parameter presenter instance.
        /// </summary>
        ISelectedParameterPresenterInstanceInfo SelectedParameterPresenterInstance { get; }

        /// <summary>
        /// Gets or sets a value indicating whether the function parameters are shown.
        /// </summary>
        bool ShowFunctions { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the slow row parameters are shown.
        /// </summary>
        bool ShowSlowRowParameters { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the virtual parameters are shown.
        /// </summary>
        bool ShowVirtualParameters { get; set; }

        /// <summary>
        /// Adds the parameters to parameter presenter.
        /// </summary>
        /// <param name="parametersToAdd">The parameters to add.</param>
        void AddParameters(IEnumerable<IParameterSet> parametersToAdd);

        /// <summary>
        /// Determines whether parameters can be added to selected parameter presenter instance.
        /// </summary>
        bool CanAddParameters();

        /// <summary>
        /// Refreshes the parameters when a new composite session selection is made.
        /// </summary>
        void RefreshParameters();

        /// <summary>
        /// Refreshes the parameters when a new composite session selection is made.
        /// </summary>
        void RefreshParameters(ICompositeSessionContainerController compositeSessionContainerController, ICompositeSessionController compositeSessionController);

        /// <summary>
        /// Refresh parameter browser with the active display
        /// </summary>
        /// <param name="scopeIdentity">the active display's scope identity</param>
        /// <param name="parameterIdentifier">Optional Identifier of the feedback parameter which needs to be in the plotted list.</param>
        void UpdateSelectedParameterListFromScopeIdentity(IScopeIdentity scopeIdentity, string parameterIdentifier = null);
    }
}
