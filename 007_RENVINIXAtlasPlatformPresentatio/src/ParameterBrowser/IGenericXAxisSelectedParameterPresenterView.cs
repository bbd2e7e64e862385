/*
 * Marks a presenter view for displays whose x axis is a parameter.
 */
using RENVINIX.Atlas.Api.Presentation.ParameterBrowser;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.ParameterBrowser
{
    public interface IGenericXAxisSelectedParameterPresenterView : ISelectedParameterPresenterView
    {
    }
}
