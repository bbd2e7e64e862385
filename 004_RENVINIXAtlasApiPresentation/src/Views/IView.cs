/*
 * Declares the smallest view contract: a settable DataContext.
 */
namespace RENVINIX.Atlas.Api.Presentation.Views
{
  public interface IView
  {
    object DataContext { get; set; }
  }
}
