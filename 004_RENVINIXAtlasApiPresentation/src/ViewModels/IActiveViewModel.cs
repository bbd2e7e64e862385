/*
 * Extends IViewModel with settable window-facing state (icon, active, floating, open and selected
 * flags, title, group name) and a close-with-children query.
 */
using System.Windows.Media;

namespace RENVINIX.Atlas.Api.Presentation.ViewModels
{
  public interface IActiveViewModel : IViewModel
  {
    ImageSource ImageSource { get; set; }
    bool IsActive { get; set; }
    bool IsFloating { get; set; }
    bool IsOpen { get; set; }
    bool IsSelected { get; set; }
    string Title { get; set; }
    string WindowGroupName { get; set; }
    bool ShouldCloseWithChildren();
  }
}
