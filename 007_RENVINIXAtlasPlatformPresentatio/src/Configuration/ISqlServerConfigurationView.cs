using RENVINIX.Atlas.Api.Presentation.Views;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Configuration
{
    public interface ISqlServerConfigurationView : IView
    {
    }
}
