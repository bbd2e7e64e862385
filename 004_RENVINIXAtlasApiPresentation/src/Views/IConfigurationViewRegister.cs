/*
 * Declares a register of configuration views keyed by category and subcategory names, with a
 * lookup by category name.
 */
using System.Windows;

namespace RENVINIX.Atlas.Api.Presentation.Views
{
  public interface IConfigurationViewRegister
  {
    object FindRegisteredView(string categoryName);
    void RegisterView(string categoryName, string subCategoryName, object view);
    /// <summary>
    /// Both generic forms require the view to be a FrameworkElement and the view model to be a
    /// reference type.
    /// </summary>
    void Register<TView, TViewModel>(string categoryName, string subCategoryName) where TView : FrameworkElement where TViewModel : class;
    /// <summary>
    /// Takes only a subcategory name, unlike Register above.
    /// </summary>
    void RegisterPlugin<TView, TViewModel>(string subCategoryName) where TView : FrameworkElement where TViewModel : class;
  }
}
