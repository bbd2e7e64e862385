/*
 * Gives the selected-parameter-properties view model a second identity under
 * IDefaultParameterPropertiesViewModel, adding no members of its own.
 */
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Data.Functions;
using RENVINIX.Atlas.Api.Data.Parameters;
using RENVINIX.Atlas.Api.Presentation;
using RENVINIX.Atlas.Api.Presentation.ParameterProperties;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.ParameterProperties;

public class DefaultParameterPropertiesViewModel : SelectedParameterPropertiesViewModel, IDefaultParameterPropertiesViewModel
{
    /// <summary>
    /// Each of the five services goes unchanged to the base constructor, so a change to the base
    /// signature must be mirrored here.
    /// </summary>
    public DefaultParameterPropertiesViewModel(IParameterPropertyService parameterPropertyService, IParameterController parameterController, ISignalBus signalBus, IDispatcherSchedulerProvider dispatcherSchedulerProvider, IFunctionService functionService)
        : base(parameterPropertyService, parameterController, signalBus, dispatcherSchedulerProvider, functionService)
    {
    }
}
