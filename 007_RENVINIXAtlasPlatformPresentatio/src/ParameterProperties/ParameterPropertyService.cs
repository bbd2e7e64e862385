/*
 * Manages a parameter's display properties at three levels. The local level is the value on the
 * ParameterModel itself. The global level is the value on the current workbook's parameter with
 * the same MappedIdentifier. The preference level is read by reflection from the controller.
 * Methods set, clear or promote these values and send ParameterPropertyChanged on the signal bus
 * so listeners refresh. Once SetupParameterResetSubscriber has run, batch operations arriving on
 * the bus walk every display of the current workbook in parallel. They either clear synced local
 * properties or copy each parameter set's first parameter onto the others.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Data.Parameters;
using RENVINIX.Atlas.Api.Model;
using RENVINIX.Atlas.Api.Presentation.Workbooks;
using RENVINIX.Atlas.Api.Signals;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.ParameterProperties;

/// <summary>
/// ParameterPropertyService
/// </summary>
internal sealed class ParameterPropertyService : RENVINIX.Atlas.Api.Presentation.ParameterProperties.IParameterPropertyService
{
    /// <summary>
    /// logger
    /// </summary>
    private readonly ILogger logger;

    /// <summary>
    /// signalBus
    /// </summary>
    private readonly ISignalBus signalBus;

    /// <summary>
    /// workbookService
    /// </summary>
    private readonly IWorkbookService workbookService;

    /// <summary>
    /// Initializes a new instance of the <see cref="ParameterPropertyService"/> class.
    /// </summary>
    /// <param name="logger">logger.</param>
    /// <param name="signalBus">signalBus.</param>
    /// <param name="workbookService">workbookService.</param>
    /// <param name="clipBoardService">clipBoardService.</param>
    public ParameterPropertyService(ILogger logger, ISignalBus signalBus, IWorkbookService workbookService, IClipboardService clipBoardService, ICloneService cloneService)
    {
        this.logger = logger;
        this.signalBus = signalBus;
        this.workbookService = workbookService;
        this.ClipboardService = clipBoardService;
        this.CloneService = cloneService;
    }

    /// <inheritdoc/>
    public IClipboardService ClipboardService { get; }

    /// <inheritdoc/>
    public ICloneService CloneService { get; }

    /// <summary>
    /// ParameterPropertiesToSync
    /// </summary>
    private HashSet<string> ParameterPropertiesToSync
    {
        get
        {
            // A new set is built on every read, so each Contains call in the LINQ filters below
            // builds its own copy. The parallel display actions therefore never share one
            // instance. Only these names are touched by the batch reset and compare-to-primary
            // operations.
            return new HashSet<string>
            {
                "FormatString",
                "DisplayMaximum",
                "DisplayMinimum",
                "CriticalMaximum",
                "CriticalMinimum",
                "WarningMaximum",
                "WarningMinimum",
                "DistributionMaximum",
                "DistributionMinimum",
                "TraceWidth",
                "TraceStyle",
                "LineStyle",
                "YScaleMode",
                "ClipTrace",
                "FilterType",
                "FilterFrequency",
                "TrendType"
            };
        }
    }

    /// <inheritdoc/>
    public void ClearGlobalValue(string identifier, string propertyName)
    {
        // The workbook value is cleared before the signal goes out, so listeners that re-read the
        // level see it gone.
        this.workbookService.ClearParameterPropertyValue(identifier, propertyName);
        this.signalBus.Send(new ParameterPropertyChanged(identifier, propertyName));
    }

    /// <inheritdoc/>
    public void ClearLocalValue(ParameterModel parameterModel, System.Type valueType, string valueName)
    {
        // The signal is sent only when RemoveAllProperties reports true, so clearing a property
        // the model does not hold stays silent.
        if (parameterModel.RemoveAllProperties(s => string.Equals(s.PropertyName, valueName)))
        {
            this.signalBus.Send(new ParameterPropertyChanged(parameterModel.Identifier, valueName));
        }
    }

    /// <inheritdoc/>
    public void ForceGlobalValue(IParameterController parameterController, string valueName)
    {
        // At the global level the model's own value is null, because GetParameterPropertyLevel
        // only returns Global after the local read came back null. That is why the workbook lookup
        // below is what actually supplies a global value here.
        object value = this.GetCurrentParameterValue(parameterController, valueName);
        if (value == null && this.GetParameterPropertyLevel(parameterController.Model, valueName) == PropertyLevel.Global)
        {
            value = this.workbookService.CurrentWorkbook.Parameters.FirstOrDefault(x => x.MappedIdentifier == parameterController.Model.MappedIdentifier)?.GetValue<object>(valueName);
        }

        // No value exists at any level, for example when the controller has no public property of
        // that name, so there is nothing to force.
        if (value == null)
        {
            return;
        }

        // The order matters. First a clear signal is sent, then local copies are stripped from
        // matching parameter sets on the workbook's displays, then the global value is written
        // with forceGlobal true. Without forceGlobal, an already-global value would be skipped.
        this.signalBus.Send(new ClearParameterModelProperty(parameterController.Identifier, valueName));
        this.UpdateWorkbookParameterModels(parameterController, valueName);
        this.UpdateGlobalValue(parameterController, valueName, value, true);
    }

    /// <inheritdoc/>
    public PropertyLevel GetParameterPropertyLevel(ParameterModel parameterModel, string propertyName)
    {
        // A local value wins over a global one. A property set in neither place falls back to
        // Preference.
        if (parameterModel.GetValue<object>(propertyName) != null)
        {
            return PropertyLevel.Local;
        }

        if (this.workbookService.CurrentWorkbook.Parameters.FirstOrDefault(x => x.MappedIdentifier == parameterModel.MappedIdentifier)?.GetValue<object>(propertyName) != null)
        {
            return PropertyLevel.Global;
        }

        return PropertyLevel.Preference;
    }

    /// <inheritdoc/>
    public bool HasGlobalValue(string identifier, string propertyName)
    {
        // This tests whether GetProperty returns an entry, not whether GetValue is non-null as
        // GetParameterPropertyLevel does. The identifier is compared against MappedIdentifier.
        return this.workbookService.CurrentWorkbook.Parameters.FirstOrDefault(x => x.MappedIdentifier == identifier)?.GetProperty(propertyName) != null;
    }

    /// <inheritdoc/>
    public void MakeGlobalValue(IParameterController parameterController, System.Type valueType, string valueName)
    {
        // The value may be null when the preference property is not found on the controller, and
        // it is passed on unchanged.
        var value = this.GetCurrentParameterValue(parameterController, valueName);
        this.UpdateGlobalValue(parameterController, valueName, value);
    }

    /// <inheritdoc/>
    public void SetValue(ParameterModel parameterModel, string valueName, object value, bool notifyChange)
    {
        // An existing value equal to the new one ends the call, so no write and no signal happen.
        // For example, setting 5 over 5 sends nothing.
        if (parameterModel.TryGetValue<object>(valueName, out var existValue) && existValue.Equals(value))
        {
            return;
        }

        parameterModel.SetValue(valueName, value);

        if (notifyChange)
        {
            this.signalBus.Send(new ParameterPropertyChanged(parameterModel.Identifier, valueName));
        }
    }

    /// <inheritdoc/>
    public void SetupParameterResetSubscriber()
    {
        // Batch operations are only handled after this subscription has been made.
        this.signalBus.Subscribe<AllParametersBatchOperation>(this.HandleAllParametersBatchOperation);
    }

    /// <inheritdoc/>
    public void SyncCompareToPrimary(string propertyName, System.Type propertyValueType, IList<ParameterModel> parameterModels, bool notifyChange)
    {
        var hasPropertyValueOnPrimary = false;
        if (parameterModels == null)
        {
            return;
        }

        // Null entries are dropped, and the first remaining model is the primary. For example,
        // [null, A, B] makes A the primary and syncs only B.
        var parameterModelsList = parameterModels.Where(p => p != null).ToList();
        // Fewer than two non-null models leaves nothing to sync.
        if (parameterModelsList.Count() < 2)
        {
            return;
        }

        if (parameterModelsList[0].TryGetValue<object>(propertyName, out var value))
        {
            hasPropertyValueOnPrimary = true;
        }

        // Each secondary either takes the primary's value through SetValue, which uses its
        // equality check, or loses its local value. Afterwards every secondary matches the
        // primary's local state for this property.
        for (int i = 1; i < parameterModelsList.Count; ++i)
        {
            var paramterSetModel = parameterModelsList[i];
            if (hasPropertyValueOnPrimary)
            {
                this.SetValue(paramterSetModel, propertyName, value, notifyChange);
            }
            else
            {
                this.ClearLocalValue(paramterSetModel, propertyValueType, propertyName);
            }
        }
    }

    /// <summary>
    /// GetCurrentParameterValue
    /// </summary>
    /// <param name="parameterController">parameterController.</param>
    /// <param name="valueName">valueName.</param>
    private object GetCurrentParameterValue(IParameterController parameterController, string valueName)
    {
        object value = null;
        // Global and Local both read the model. At the global level that read returns null, which
        // ForceGlobalValue compensates for.
        switch (this.GetParameterPropertyLevel(parameterController.Model, valueName))
        {
            case PropertyLevel.Global:
            case PropertyLevel.Local:
                value = parameterController.Model.GetValue<object>(valueName);
                break;
            case PropertyLevel.Preference:
                // The controller is searched for a public property with the same name as the
                // value. A missing property gives null.
                value = parameterController.GetType().GetProperty(valueName)?.GetValue(parameterController);
                break;
        }

        return value;
    }

    /// <summary>
    /// HandleAllParametersBatchOperation
    /// </summary>
    /// <param name="allParametersBatchOperation">allParametersBatchOperation</param>
    private void HandleAllParametersBatchOperation(AllParametersBatchOperation allParametersBatchOperation)
    {
        // No current workbook, so skip
        if (this.workbookService.CurrentWorkbook == null)
        {
            return;
        }

        // The operation's token is passed to Parallel.ForEach. Cancellation is swallowed by the
        // empty catch, so a cancelled batch ends quietly with some displays done and others not.
        try
        {
            ParallelOptions options = new ParallelOptions();
            options.CancellationToken = allParametersBatchOperation.Token;

            System.Action<Display> displayToggleAction;
            switch (allParametersBatchOperation.Type)
            {
                case AllParametersBatchOperationType.ToggleDefault:
                    displayToggleAction = this.UpdateAllParametersOnDisplayToDefault;
                    break;
                case AllParametersBatchOperationType.ToggleCompareToPrimary:
                    displayToggleAction = this.UpdateAllParametersOnDisplayToPrimary;
                    break;
                default:
                    // Any other operation type throws. Only OperationCanceledException is caught,
                    // so this exception leaves the handler.
                    throw new System.InvalidOperationException();
            }

            // The action runs concurrently, once for each top-level display on every page. Nested
            // displays are handled by recursion inside each action.
            Parallel.ForEach(
                this.workbookService.CurrentWorkbook.Pages.SelectMany(p => p.Displays),
                options,
                displayToggleAction);
        }
        catch (System.OperationCanceledException)
        {
        }
    }

    /// <summary>
    /// RemoveParameterPropertyForParameterOnDisplay
    /// </summary>
    /// <param name="parameterController">parameterController.</param>
    /// <param name="valueName">valueName.</param>
    /// <param name="display">display.</param>
    private static void RemoveParameterPropertyForParameterOnDisplay(IParameterController parameterController, string valueName, Display display)
    {
        // Parameter sets are matched by the controller's Identifier. The property is removed from
        // every model in them without sending any signal.
        var parameterSets = display.ParameterSets.Where(p => p.Identifier == parameterController.Identifier);
        foreach (var paramterSetModel in parameterSets)
        {
            foreach (var parameterModel in paramterSetModel.Parameters)
            {
                parameterModel.RemoveAllProperties(s => string.Equals(s.PropertyName, valueName));
            }
        }
    }

    /// <summary>
    /// UpdateAllParametersOnDisplayToDefault
    /// </summary>
    /// <param name="display">display.</param>
    private void UpdateAllParametersOnDisplayToDefault(Display display)
    {
        foreach (var parametersSet in display.ParameterSets)
        {
            foreach (var parameterModel in parametersSet.Parameters)
            {
                // Only properties named in ParameterPropertiesToSync are cleared. Each removal
                // goes through ClearLocalValue and sends its own ParameterPropertyChanged.
                var propertiesToReset = parameterModel.Properties.Where(p => this.ParameterPropertiesToSync.Contains(p.PropertyName));
                foreach (var propertyToReset in propertiesToReset)
                {
                    this.ClearLocalValue(parameterModel, propertyToReset.GetType(), propertyToReset.PropertyName);
                }
            }
        }

        // The recursion reaches nested displays at any depth.
        foreach (var nestedDisplay in display.Displays)
        {
            this.UpdateAllParametersOnDisplayToDefault(nestedDisplay);
        }
    }

    /// <summary>
    /// UpdateWorkbookParameterModels
    /// </summary>
    /// <param name="parameterController">parameterController.</param>
    /// <param name="valueName">valueName.</param>
    private void UpdateWorkbookParameterModels(IParameterController parameterController, string valueName)
    {
        // This covers top-level displays and their direct child displays only, unlike the
        // recursive batch methods.
        foreach (var page in this.workbookService.CurrentWorkbook.Pages)
        {
            foreach (var display in page.Displays)
            {
                RemoveParameterPropertyForParameterOnDisplay(parameterController, valueName, display);

                foreach (var nestedDisplay in display.Displays)
                {
                    RemoveParameterPropertyForParameterOnDisplay(parameterController, valueName, nestedDisplay);
                }
            }
        }
    }

    /// <summary>
    /// UpdateAllParametersOnDisplayToPrimary
    /// </summary>
    /// <param name="display">display.</param>
    private void UpdateAllParametersOnDisplayToPrimary(Display display)
    {
        foreach (var parametersSet in display.ParameterSets)
        {
            // A set needs at least two non-null parameters to have a primary and something to
            // sync.
            if (parametersSet.Parameters.Count(p => p != null) >= 2)
            {
                var propertiesSetOnPrimary = new System.Collections.Generic.List<string>();
                // The primary is the first non-null parameter, the same model SyncCompareToPrimary
                // picks. Change signals for these copies are sent only when the display is
                // selected.
                foreach (var localPropertyToSyncOnPrimaryParameter in parametersSet.Parameters.First(p => p != null).Properties.Where(property => this.ParameterPropertiesToSync.Contains(property.PropertyName)))
                {
                    propertiesSetOnPrimary.Add(localPropertyToSyncOnPrimaryParameter.PropertyName);
                    this.SyncCompareToPrimary(localPropertyToSyncOnPrimaryParameter.PropertyName, localPropertyToSyncOnPrimaryParameter.GetType(), parametersSet.Parameters, display.IsSelected);
                }

                // Now handle all the other local removals to the original state
                for (int i = 1; i < parametersSet.Parameters.Count; i++)
                {
                    var parameterModel = parametersSet.Parameters[i];
                    if (parameterModel != null)
                    {
                        // Synced properties that a secondary holds locally but the primary does
                        // not are cleared, so the secondary falls back to the same inherited state
                        // as the primary. ToList materializes the properties before
                        // ClearLocalValue removes any of them.
                        var propertiesToReset = parameterModel.Properties.Where(p => !propertiesSetOnPrimary.Contains(p.PropertyName)).ToList().Where(propertyToClear => this.ParameterPropertiesToSync.Contains(propertyToClear.PropertyName));
                        foreach (var propertyToReset in propertiesToReset)
                        {
                            // ClearLocalValue sends a signal for every removal, whether or not the
                            // display is selected.
                            this.ClearLocalValue(parameterModel, propertyToReset.GetType(), propertyToReset.PropertyName);
                        }
                    }
                }
            }
        }

        // The recursion reaches nested displays at any depth.
        foreach (var nestedDisplay in display.Displays)
        {
            this.UpdateAllParametersOnDisplayToPrimary(nestedDisplay);
        }
    }

    /// <summary>
    /// UpdateGlobalValue
    /// </summary>
    /// <param name="parameterController">parameterController.</param>
    /// <param name="valueName">valueName.</param>
    /// <param name="value">value.</param>
    /// <param name="forceGlobal">forceGlobal.</param>
    private void UpdateGlobalValue(IParameterController parameterController, string valueName, object value, bool forceGlobal = false)
    {
        // A local value is removed so the workbook value takes over. An existing global value is
        // only overwritten when forceGlobal is set. Preference falls through to the write.
        switch (this.GetParameterPropertyLevel(parameterController.Model, valueName))
        {
            case PropertyLevel.Local:
                parameterController.Model.RemoveValue(valueName);
                break;
            case PropertyLevel.Global:
                if (!forceGlobal)
                {
                    this.logger.Trace("Make Global value for parameter which is already global, doing nothing: {0}, Property: {1}", parameterController.Parameter.Name, valueName);
                    return;
                }

                break;
        }

        this.logger.Trace("Make Global value for parameter: {0}, Property: {1}, Value: {2}", parameterController.Parameter.Name, valueName, value);
        // The value is written to the workbook through the controller's Parameter. The change
        // signal then uses the controller's Identifier.
        this.workbookService.SetParameterPropertyValue(parameterController.Parameter, valueName, value);
        this.signalBus.Send(new ParameterPropertyChanged(parameterController.Identifier, valueName));
    }
}
