/*
 * Adds no members to ISqlConfigurationViewModel; it only gives SQLite configuration a view model
 * type of its own.
 */
using RENVINIX.Atlas.Api.Presentation.ViewModels;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Recorders
{
    public interface ISqliteConfigurationViewModel : ISqlConfigurationViewModel
    {
    }
}
