/*
 * Ordered list of PropertyItem entries read by the layout-settings behaviour.
 */
using System.Collections.ObjectModel;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Behaviors.LayoutSettings
{
    public class PropertyCollection : Collection<PropertyItem>
    {
    }
}
