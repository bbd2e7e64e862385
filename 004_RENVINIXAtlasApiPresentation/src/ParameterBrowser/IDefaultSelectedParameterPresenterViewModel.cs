namespace RENVINIX.Atlas.Api.Presentation.ParameterBrowser
{
    /// <summary>
    /// The view model of the default selected-parameter presenter.
    /// </summary>
    public interface IDefaultSelectedParameterPresenterViewModel : ISelectedParameterPresenterViewModel
    {
    }
}
