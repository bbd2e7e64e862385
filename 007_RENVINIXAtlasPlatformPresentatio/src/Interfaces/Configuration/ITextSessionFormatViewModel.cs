/*
 * Empty view-model interface giving the text session format page a type.
 */
using RENVINIX.Atlas.Api.Presentation.ViewModels;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Configuration
{
    public interface ITextSessionFormatViewModel : IViewModel
    {
    }
}
