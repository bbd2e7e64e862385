/*
 * Creates selected parameter presenter instance info for a given scope identity.
 */
using RENVINIX.Atlas.Api.Core;
using RENVINIX.Atlas.Api.Presentation.ParameterBrowser;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.ParameterBrowser
{
    internal interface ISelectedParameterPresenterFactory
    {
        ISelectedParameterPresenterInstanceInfo Create(IScopeIdentity scopeIdentity);
    }
}
