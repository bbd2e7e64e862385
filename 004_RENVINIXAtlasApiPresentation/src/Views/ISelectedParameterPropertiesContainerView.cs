/*
 * Declares a properties container view that is also an auto-hide popout and reports whether it is
 * visible.
 */
namespace RENVINIX.Atlas.Api.Presentation.Views
{
  public interface ISelectedParameterPropertiesContainerView : IView, IPropertiesContainerAutoHidePopout
  {
    bool IsVisible { get; }
  }
}
