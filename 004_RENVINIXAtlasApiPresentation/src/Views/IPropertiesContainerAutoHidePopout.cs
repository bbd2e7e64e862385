namespace RENVINIX.Atlas.Api.Presentation.Views
{
    /// <summary>
    /// Marks a properties view whose container can auto-hide and pop out.
    /// </summary>
    public interface IPropertiesContainerAutoHidePopout
    {
    }
}
