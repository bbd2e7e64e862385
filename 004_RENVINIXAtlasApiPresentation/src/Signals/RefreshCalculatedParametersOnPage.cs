using RENVINIX.Atlas.Api.Core.Signals;

namespace RENVINIX.Atlas.Api.Presentation.Signals
{
    /// <summary>
    /// indicates that all the calculated parameters on all the displays in a page need to be refreshed
    /// </summary>
    public sealed class RefreshCalculatedParametersOnPage : SignalBase
    {
    }
}
