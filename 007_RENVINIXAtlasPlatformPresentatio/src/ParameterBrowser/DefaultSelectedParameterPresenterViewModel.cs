using System.Collections.Generic;
using System.Linq;
using RENVINIX.Atlas.Api.Core;
using RENVINIX.Atlas.Api.Data.Parameters;
using RENVINIX.Atlas.Api.Presentation.ParameterBrowser;
using RENVINIX.Atlas.Api.Presentation.ViewModels;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.ParameterBrowser
{
    /// <summary>
    /// Lists the parameter sets of a display, as the parameter set cache holds them for the
    /// display's scope.
    /// </summary>
    internal class DefaultSelectedParameterPresenterViewModel : ViewModelBase, IDefaultSelectedParameterPresenterViewModel
    {
        private readonly IParameterSetProviderCacheService parameterSetProviderCacheService;
        private IEnumerable<IParameterSetController> parameters = Enumerable.Empty<IParameterSetController>();

        public DefaultSelectedParameterPresenterViewModel(IParameterSetProviderCacheService parameterSetProviderCacheService)
        {
            this.parameterSetProviderCacheService = parameterSetProviderCacheService;
        }

        public IEnumerable<IParameterSetController> Parameters
        {
            get => this.parameters;
            set => this.SetProperty(ref this.parameters, value ?? Enumerable.Empty<IParameterSetController>());
        }

        /// <summary>
        /// A null scope, or a display with nothing cached, leaves the list empty.
        /// </summary>
        public void SetParameters(IScopeIdentity scopeIdentity)
        {
            this.Parameters = scopeIdentity == null
                ? Enumerable.Empty<IParameterSetController>()
                : this.parameterSetProviderCacheService.GetCachedParameterSetsForScope(scopeIdentity)?.ToList();
        }
    }
}
