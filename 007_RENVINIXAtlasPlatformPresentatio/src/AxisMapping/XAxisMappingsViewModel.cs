/*
 * Read-only view model that exposes the controller's adapters as view models. A
 * NotifyingViewModelsCollection keeps them in step with the controller's collection. A separate
 * view model is exposed for the default mapping.
 */
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.AxisMapping;
using RENVINIX.Atlas.Api.Presentation;
using RENVINIX.Atlas.Api.Presentation.AxisMapping;
using RENVINIX.Atlas.Api.Presentation.ViewModels;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.AxisMapping;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.AxisMapping
{
    internal class XAxisMappingsViewModel : ViewModelBase, IXAxisMappingsViewModel
    {
        #region Private Fields
        private readonly NotifyingViewModelsCollection<IXAxisMappingAdapter, IXAxisMappingAdapterViewModel> xAxisMappings;
        #endregion

        #region Constructors
        public XAxisMappingsViewModel(IDispatcherSchedulerProvider schedulerProvider,
           IXAxisMappingsController xAxisMappingsController,
            IXAxisMappingAdapterViewModelFactory xAxisMappingAdapterViewModelFactory)
        {
            this.xAxisMappings = new NotifyingViewModelsCollection<IXAxisMappingAdapter, IXAxisMappingAdapterViewModel>(
                xAxisMappingsController.XAxisMappings, schedulerProvider, xAxisMappingAdapterViewModelFactory.Create);
            // Created once here from the controller's default adapter, which the controller
            // assigns only in its own constructor.
            this.DefaultXAxisMapping = xAxisMappingAdapterViewModelFactory.Create(xAxisMappingsController.DefaultXAxisMapping);
        }
        #endregion

        #region IXAxisMappingsViewModel Implementation
        public IXAxisMappingAdapterViewModel DefaultXAxisMapping { get; private set; }

        public INotifyingCollection<IXAxisMappingAdapterViewModel> XAxisMappings
        {
            get { return this.xAxisMappings; }
        }
        #endregion
    }
}
