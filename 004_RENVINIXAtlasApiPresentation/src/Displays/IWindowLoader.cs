namespace RENVINIX.Atlas.Api.Presentation.Displays
{
    /// <summary>
    /// Implemented by the <see cref="IWindowLoader"/> class. Exposes the functionality to load windows,
    /// identified by resource path ids, which have been defined in the window manager configuration.
    /// </summary>
    public interface IWindowLoader
    {
        /// <summary>
        /// Loads the window registered under the given view name.
        /// </summary>
        void Load(string viewName);

        void ShowDisplayProperties();

        void ShowEventFilterWindow();

        void ShowErrorFilterWindow();

        /// <summary>
        /// Opens the options window at the given category and sub-category.
        /// </summary>
        void ShowOptions(string category, string subCategory);

        void ShowParameterBrowser();

        void ShowParameterProperties();
    }
}
