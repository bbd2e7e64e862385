namespace RENVINIX.Atlas.Api.Presentation.Displays
{
    /// <summary>
    /// Responsible for creating instances of Display Views for the specified Display type
    /// </summary>
    /// <remarks>
    /// This interface has been deprecated.  Please use IDisplayRegistry instead.
    /// </remarks>
    public interface IDisplayFactory
    {
        /// <summary>
        /// Returns object, so callers must cast the created view to its concrete type.
        /// </summary>
        object CreateDisplay(string displayName);

        /// <summary>
        /// Creates the view model for the same display name that CreateDisplay takes.
        /// </summary>
        object CreateViewModel(string displayName);
    }
}
