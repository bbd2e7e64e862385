namespace RENVINIX.Atlas.Api.Presentation.ParameterBrowser
{
    /// <summary>
    /// Represents a view for a parameter presenter.
    /// </summary>
    public interface ISelectedParameterPresenterView
    {
        /// <summary>
        /// Gets or sets the data context for this view.
        /// </summary>
        object DataContext { get; set; }
    }
}
