namespace RENVINIX.Atlas.Api.Presentation.ParameterProperties
{
    /// <summary>
    /// The selected parameter properties view model that the default parameter properties view shows.
    /// </summary>
    public interface IDefaultParameterPropertiesViewModel : ISelectedParameterPropertiesViewModel
    {
    }
}
