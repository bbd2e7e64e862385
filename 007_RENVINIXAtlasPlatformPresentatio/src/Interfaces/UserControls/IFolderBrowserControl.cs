/*
 * Empty view interface giving the folder browser control a type.
 */
using RENVINIX.Atlas.Api.Presentation.Views;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.UserControls
{
    public interface IFolderBrowserControl : IView
    {
    }
}
