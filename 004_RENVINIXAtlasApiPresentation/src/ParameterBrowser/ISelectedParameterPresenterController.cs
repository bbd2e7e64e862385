using RENVINIX.Atlas.Api.Core;

namespace RENVINIX.Atlas.Api.Presentation.ParameterBrowser
{
    /// <summary>
    /// Represents a controller which provides parameter presenter instances.
    /// </summary>
    public interface ISelectedParameterPresenterController
    {
        /// <summary>
        /// Returns the presenter instance for the given display scope.
        /// </summary>
        ISelectedParameterPresenterInstanceInfo GetContent(IScopeIdentity scopeIdentity);
    }
}
