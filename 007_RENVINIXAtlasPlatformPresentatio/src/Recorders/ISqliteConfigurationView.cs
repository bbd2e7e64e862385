/*
 * An empty interface over IView that gives the SQLite configuration view a type of its own.
 */
using RENVINIX.Atlas.Api.Presentation.Views;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Recorders
{
    public interface ISqliteConfigurationView : IView
    {
    }
}
