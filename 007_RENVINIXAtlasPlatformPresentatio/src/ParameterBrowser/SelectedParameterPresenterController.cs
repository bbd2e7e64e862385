/*
 * Supplies selected-parameter presenter content for a scope. The scope identity goes unchanged to
 * the injected factory, and whatever its Create call returns goes back to the caller. The
 * controller keeps no state beyond that factory.
 */
using RENVINIX.Atlas.Api.Core;
using RENVINIX.Atlas.Api.Presentation.ParameterBrowser;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.ParameterBrowser;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.ParameterBrowser
{
    internal sealed class SelectedParameterPresenterController : ISelectedParameterPresenterController
    {
        private readonly ISelectedParameterPresenterFactory selectedParameterViewFactory;

        public SelectedParameterPresenterController(ISelectedParameterPresenterFactory selectedParameterViewFactory)
        {
            this.selectedParameterViewFactory = selectedParameterViewFactory;
        }

        public ISelectedParameterPresenterInstanceInfo GetContent(IScopeIdentity scopeIdentity)
        {
            return selectedParameterViewFactory.Create(scopeIdentity);
        }
    }
}
