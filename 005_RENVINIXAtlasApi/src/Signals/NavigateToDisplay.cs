/*
 * Signal whose payload names a display and a parameter; both strings have public setters and can
 * change after construction.
 */
using RENVINIX.Atlas.Api.Core.Signals;

namespace RENVINIX.Atlas.Api.Signals
{
    public class NavigateToDisplay : SignalBase<NavigateToDisplayArgs>
    {
        public NavigateToDisplay(NavigateToDisplayArgs data) : base(data)
        {
        }
    }

    public class NavigateToDisplayArgs
    {
        public NavigateToDisplayArgs(string parentIdentifier, string identifier)
        {
            // The first argument becomes DisplayIdentity and the second ParameterIdentifier, so
            // order matters: ("d1", "p1") gives DisplayIdentity "d1" and ParameterIdentifier "p1".
            ParameterIdentifier = identifier;
            DisplayIdentity = parentIdentifier;
        }

        public string DisplayIdentity { get; set; }
        public string ParameterIdentifier { get; set; }
    }
}
