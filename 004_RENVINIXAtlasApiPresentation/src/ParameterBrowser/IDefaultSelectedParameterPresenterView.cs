namespace RENVINIX.Atlas.Api.Presentation.ParameterBrowser
{
    /// <summary>
    /// The selected-parameter presenter view a display gets when it registers none of its own.
    /// </summary>
    public interface IDefaultSelectedParameterPresenterView : ISelectedParameterPresenterView
    {
    }
}
