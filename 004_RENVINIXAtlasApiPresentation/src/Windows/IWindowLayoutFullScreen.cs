/*
 * Adds a full-screen flag and the previous size and nullable state, so a layout can be restored.
 */
namespace RENVINIX.Atlas.Api.Presentation.Windows
{
  public interface IWindowLayoutFullScreen : IWindowLayout
  {
    bool IsFullScreen { get; set; }
    double PreviousHeight { get; set; }
    double PreviousWidth { get; set; }
    System.Windows.WindowState? PreviousWindowState { get; set; }
  }
}
