namespace RENVINIX.Atlas.Api.Presentation.Displays
{
    /// <summary>
    /// Represents the base properties and methods for a Display. Please note that
    /// it is best practice to implement the IDisplay interface on any View class
    /// that is intended to be created by the IDisplayFactory.
    /// </summary>
    public interface IDisplay
    {
        /// <summary>
        /// Display name and title are both settable, so a view can be renamed after it is created.
        /// </summary>
        string Name { get; set; }
        string Title { get; set; }
    }
}
