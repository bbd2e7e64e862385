using RENVINIX.Atlas.Api.Presentation.ViewModels;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Configuration
{
    public interface ISqlServerConfigurationViewModel : ISqlConfigurationViewModel
    {
    }
}
