/*
 * Declares the position, size, state and read-only title of a window, as used for saving layouts.
 */
namespace RENVINIX.Atlas.Api.Presentation.Windows
{
  public interface IWindowLayout
  {
    double Height { get; set; }
    double Left { get; set; }
    string Title { get; }
    double Top { get; set; }
    double Width { get; set; }
    System.Windows.WindowState WindowState { get; set; }
  }
}
