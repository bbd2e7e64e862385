/*
 * Declares saving, loading and updating window layouts, with each window registered under a
 * settings category.
 */
namespace RENVINIX.Atlas.Api.Presentation.Windows
{
  public interface IWindowLayoutSerializer
  {
    void LoadLayout(IWindowLayout window);
    void RegisterWindow(IWindowLayout window, string settingsCategory);
    void SaveLayout(IWindowLayout window);
    void UpdateLayout(IWindowLayout window);
  }
}
