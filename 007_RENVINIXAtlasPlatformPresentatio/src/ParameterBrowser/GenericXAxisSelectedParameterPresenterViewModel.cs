using System.Collections.ObjectModel;
using RENVINIX.Atlas.Api.Data.Parameters;
using RENVINIX.Atlas.Api.Presentation.ParameterBrowser;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.ParameterBrowser
{
    /// <summary>
    /// Presenter for displays whose x axis is a parameter: besides the display's parameters it
    /// holds the parameter sets chosen for the axis, at most MaxAllowedParameters of them.
    /// </summary>
    internal sealed class GenericXAxisSelectedParameterPresenterViewModel : DefaultSelectedParameterPresenterViewModel, IGenericXAxisSelectedParameterPresenterViewModel
    {
        private int maxAllowedParameters = 1;
        private ObservableCollection<IParameterSet> parameterSets = new ObservableCollection<IParameterSet>();

        public GenericXAxisSelectedParameterPresenterViewModel(IParameterSetProviderCacheService parameterSetProviderCacheService)
            : base(parameterSetProviderCacheService)
        {
        }

        public int MaxAllowedParameters
        {
            get => this.maxAllowedParameters;
            set => this.SetProperty(ref this.maxAllowedParameters, value);
        }

        public ObservableCollection<IParameterSet> ParameterSets
        {
            get => this.parameterSets;
            set => this.SetProperty(ref this.parameterSets, value);
        }
    }
}
