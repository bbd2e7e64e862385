using System.Collections.Generic;
using System.ComponentModel;
using RENVINIX.Atlas.Api.Core;
using RENVINIX.Atlas.Api.Data.Parameters;
using RENVINIX.Atlas.Api.Presentation.ViewModels;

namespace RENVINIX.Atlas.Api.Presentation.ParameterBrowser;

/// <summary>
/// Represents a view model for a parameter presenter.
/// </summary>
public interface ISelectedParameterPresenterViewModel : INotifyPropertyChanged
{
    /// <summary>
    /// Gets or sets the parameters for which this view has been configured.
    /// </summary>
    IEnumerable<IParameterSetController> Parameters { get; set; }

    /// <summary>
    /// Sets the parameter list.
    /// </summary>
    /// <param name="scopeIdentity">Active display scope identity.</param>
    void SetParameters(IScopeIdentity scopeIdentity);
}
