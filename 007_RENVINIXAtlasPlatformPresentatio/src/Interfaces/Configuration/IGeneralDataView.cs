/*
 * Empty view interface giving the general data page its type.
 */
using RENVINIX.Atlas.Api.Presentation.Views;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Configuration
{
    public interface IGeneralDataView : IView
    {
    }
}
