namespace RENVINIX.Atlas.Api.Presentation.Displays
{
    /// <summary>
    /// Represents a class that represents the
    /// ability to register a display for with a specific Initiator
    /// </summary>
    /// <remarks>
    /// This interface has been deprecated.  Please use IDisplayRegistry instead.
    /// </remarks>
    public interface IDisplayInitiatorRegistration
    {
        /// <summary>
        /// Describes how a display appears in a menu or toolbar entry that creates it.
        /// </summary>
        string Name { get; set; }
        string IconUri { get; set; }
        string Description { get; set; }
        /// <summary>
        /// When true, the toolbar entry shows only the icon.
        /// </summary>
        bool IconOnly { get; set; }
    }
}
