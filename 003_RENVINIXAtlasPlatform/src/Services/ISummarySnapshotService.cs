namespace RENVINIX.Atlas.Platform.Services
{
    using RENVINIX.Atlas.Api.Presentation.ViewModels;
    
    /// <summary>
    /// Provides a service that allows you to snapshot the current display to a png.
    /// </summary>
    public interface ISummarySnapshotService
    {
        /// <summary>
        /// Gets the associated filename for the supplied displayViewModel.
        /// </summary>
        string GetSnapshotFilename(IDisplayViewModel displayViewModel);

        /// <summary>
        /// Sets the associated filename for the supplied displayViewModel.
        /// </summary>
        bool SetSnapshotFilename(IDisplayViewModel displayViewModel, string filename);

        /// <summary>
        /// Takes a snapshot of the display.
        /// </summary>
        bool SnapShot(IDisplayViewModel displayViewModel);
    }
}
