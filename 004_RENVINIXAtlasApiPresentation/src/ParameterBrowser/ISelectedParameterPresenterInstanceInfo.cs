namespace RENVINIX.Atlas.Api.Presentation.ParameterBrowser
{
    /// <summary>
    /// Represents the created instance of a parameter presenter.
    /// </summary>
    public interface ISelectedParameterPresenterInstanceInfo
    {
        /// <summary>
        /// Gets whether parameters can be added to the selected parameter presenter.
        /// </summary>
        bool CanAddParametersToDisplay { get; }

        /// <summary>
        /// Gets or sets the view object.
        /// </summary>
        ISelectedParameterPresenterView View { get; set; }

        /// <summary>
        /// Gets or sets the view model object.
        /// </summary>
        ISelectedParameterPresenterViewModel ViewModel { get; set; }
    }
}
