/*
 * Creates view models for a parameter controller. It holds the services that the concrete
 * selected-parameter view model needs, and it either builds that model directly or asks the
 * component resolver for other requested types, passing the controller to the resolver.
 */
using System.Diagnostics.CodeAnalysis;

using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Data.Functions;
using RENVINIX.Atlas.Api.Data.Parameters;
using RENVINIX.Atlas.Api.Presentation;
using RENVINIX.Atlas.Api.Presentation.ParameterProperties;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.ParameterProperties
{
    [ExcludeFromCodeCoverage]
    internal sealed class SelectedParameterPropertiesViewModelFactory : ISelectedParameterPropertiesViewModelFactory
    {
        /// <summary>
        /// These fields are set once in the constructor. They are reused by every Create call, so
        /// view models made here share the same service instances.
        /// </summary>
        private readonly IComponentResolver componentResolver;
        private readonly ISignalBus signalBus;
        private readonly IDispatcherSchedulerProvider dispatcherSchedulerProvider;
        private readonly IParameterPropertyService parameterPropertyService;
        private readonly IFunctionService functionService;
        public SelectedParameterPropertiesViewModelFactory(IParameterPropertyService parameterPropertyService, IComponentResolver componentResolver, ISignalBus signalBus, IDispatcherSchedulerProvider dispatcherSchedulerProvider, IFunctionService functionService)
        {
            this.parameterPropertyService = parameterPropertyService;
            this.componentResolver = componentResolver;
            this.signalBus = signalBus;
            this.dispatcherSchedulerProvider = dispatcherSchedulerProvider;
            this.functionService = functionService;
        }

        public T Create<T>(IParameterController parameterController) where T : class, ISelectedParameterPropertiesViewModel
        {
            // Only a T that is exactly ISelectedParameterPropertiesViewModel is built directly. In
            // that case the 'as T' cast always succeeds. Any other T, including a derived
            // interface or a concrete class, goes to the resolver with the controller wrapped as a
            // typed Parameter. For example, Create<ISelectedParameterPropertiesViewModel>(c)
            // returns a new SelectedParameterPropertiesViewModel, while any other type argument
            // depends on what the resolver has registered.
            return typeof(T) == typeof(ISelectedParameterPropertiesViewModel) ? new SelectedParameterPropertiesViewModel(parameterPropertyService, parameterController, signalBus, dispatcherSchedulerProvider, functionService) as T : 
                componentResolver.Resolve<T>(new Parameter<IParameterController>(parameterController));
        }
    }
}
