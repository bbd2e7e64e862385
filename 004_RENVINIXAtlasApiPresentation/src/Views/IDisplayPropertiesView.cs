namespace RENVINIX.Atlas.Api.Presentation.Views
{
    /// <summary>
    /// The view of a display's property page.
    /// </summary>
    public interface IDisplayPropertiesView : IView
    {
    }
}
