/*
 * Lets a view edit the properties of the selected parameter. Values are written into the parameter
 * controller's model. Format-string, display-limit and warning-limit changes for a function
 * definition are passed by function name to the function service. Each ParameterPropertyChanged
 * signal on the bus is turned into a property change notification. Both constructors subscribe to
 * that signal, and the subscription lasts until managed disposal releases it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;

using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Data;
using RENVINIX.Atlas.Api.Data.Functions;
using RENVINIX.Atlas.Api.Data.Parameters;
using RENVINIX.Atlas.Api.Model;
using RENVINIX.Atlas.Api.Presentation;
using RENVINIX.Atlas.Api.Presentation.ParameterProperties;
using RENVINIX.Atlas.Api.Presentation.Workbooks;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.ParameterProperties
{
    [DebuggerDisplay("SelectedParameterPropertiesViewModel {Name}")]
    public class SelectedParameterPropertiesViewModel : ParameterPropertiesViewModelBase, ISelectedParameterPropertiesViewModel
    {
        /// <summary>
        /// The subscription handle from the signal bus. It is kept so that
        /// OnDisposeManagedResources can end the subscription; without it the bus would keep
        /// calling this instance after disposal.
        /// </summary>
        private readonly IDisposable parameterPropertyChangedRegistration;
        private readonly IFunctionService functionService;

        public SelectedParameterPropertiesViewModel(IParameterPropertyService parameterPropertyService,
                IParameterController parameterController, ISignalBus signalBus, IDispatcherSchedulerProvider dispatcherSchedulerProvider, IFunctionService functionService)
                :
                    base(parameterController, parameterPropertyService, signalBus, dispatcherSchedulerProvider)
        {
            this.functionService = functionService;
            // The subscription is made after the base constructor has run, so the handler can use
            // the base class's notification plumbing.
            parameterPropertyChangedRegistration = signalBus.Subscribe<ParameterPropertyChanged>(HandleParameterPropertyChanged);
        }

        /// <summary>
        /// This overload gets the property service, the bus passed to the base class and the
        /// function service from ServiceLocator. The signalBus argument is used only for its own
        /// subscription, and workbookService is not used.
        /// </summary>
        public SelectedParameterPropertiesViewModel(IWorkbookService workbookService, IParameterController parameterController, ISignalBus signalBus, IDispatcherSchedulerProvider dispatcherSchedulerProvider)
            : base(parameterController, ServiceLocator.Resolve<IParameterPropertyService>(), ServiceLocator.Resolve<ISignalBus>(), dispatcherSchedulerProvider)
        {
            functionService = ServiceLocator.Resolve<IFunctionService>();
            parameterPropertyChangedRegistration = signalBus.Subscribe<ParameterPropertyChanged>(HandleParameterPropertyChanged);
        }

        /// <summary>
        /// Passes on the property name carried in the signal, so bindings for that name read their
        /// value again.
        /// </summary>
        private void HandleParameterPropertyChanged(ParameterPropertyChanged parameterPropertyChanged)
        {
            NotifyPropertyChanged(parameterPropertyChanged.Data.PropertyName);
        }

        /// <summary>
        /// Each property is stored by name with SetValue&lt;object&gt;, in the order the sequence
        /// gives them. An empty sequence changes nothing, and a null sequence throws when foreach
        /// starts.
        /// </summary>
        public void SetProperties(IEnumerable<ModelProperty> properties)
        {
            foreach (ModelProperty property in properties)
            {
                ParameterController.Model.SetValue<object>(property.PropertyName, property.CurrentValueByType);
            }
        }

        /// <summary>
        /// Each Update method passes its arguments unchanged to the method of the same name on the
        /// function service. Validation and effects belong to that service.
        /// </summary>
        public void UpdateFunctionDefinitionFormatString(string functionName, string newFormat)
        {
            functionService.UpdateFunctionDefinitionFormatString(functionName, newFormat);
        }

        public void UpdateFunctionDefinitionDisplayMaximum(string functionName, double newMaximum)
        {
            functionService.UpdateFunctionDefinitionDisplayMaximum(functionName, newMaximum);
        }

        public void UpdateFunctionDefinitionDisplayMinimum(string functionName, double newMaximum)
        {
            functionService.UpdateFunctionDefinitionDisplayMinimum(functionName, newMaximum);
        }

        public void UpdateFunctionDefinitionWarningMaximum(string functionName, double newMaximum)
        {

            functionService.UpdateFunctionDefinitionWarningMaximum(functionName, newMaximum);
        }

        public void UpdateFunctionDefinitionWarningMinimum(string functionName, double newMaximum)
        {

            functionService.UpdateFunctionDefinitionWarningMinimum(functionName, newMaximum);
        }

        /// <summary>
        /// This override does nothing, so model changes raised by the controller produce no
        /// notifications here. Notifications come only from the ParameterPropertyChanged signal
        /// handler.
        /// </summary>
        protected override void ParameterControllerModelPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
        }

        /// <summary>
        /// The base class disposes its resources first, and then the signal subscription is ended.
        /// The null-conditional call skips disposal if Subscribe returned null.
        /// </summary>
        protected override void OnDisposeManagedResources()
        {
            base.OnDisposeManagedResources();
            parameterPropertyChangedRegistration?.Dispose();
        }
    }
}
