/*
 * Plain settable data holder for a display initiator: name, description, icon URI and an icon-only
 * flag, with no logic.
 */
using RENVINIX.Atlas.Api.Presentation.Displays;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Displays
{
    internal sealed class DisplayInitiatorRegistration : IDisplayInitiatorRegistration
    {
        public string Description { get; set; }
        public string IconUri { get; set; }
        public string Name { get; set; }
        public bool IconOnly { get; set; }
    }
}
