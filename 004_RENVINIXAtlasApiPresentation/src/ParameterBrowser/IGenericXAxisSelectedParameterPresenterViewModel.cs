using System.Collections.ObjectModel;
using System.ComponentModel;
using RENVINIX.Atlas.Api.Data.Parameters;
using RENVINIX.Atlas.Api.Presentation.ViewModels;

namespace RENVINIX.Atlas.Api.Presentation.ParameterBrowser;

/// <summary>
/// Represents a view model for a Generic XAxis Selected Parameter Presenter.
/// </summary>
public interface IGenericXAxisSelectedParameterPresenterViewModel : ISelectedParameterPresenterViewModel, INotifyPropertyChanged
{
    /// <summary>
    /// Gets or sets the maximum allowed parameters.
    /// </summary>
    int MaxAllowedParameters { get; set; }

    /// <summary>
    /// Gets or sets the parameter sets.
    /// </summary>
    ObservableCollection<IParameterSet> ParameterSets { get; set; }
}
