// Stands in for the ActiproSoftware.Windows.Controls.Docking.Primitives namespace (WPF control suite, docking part): plain stand-in.
using System.Windows.Controls;

namespace ActiproSoftware.Windows.Controls.Docking.Primitives
{
    /// <summary>
    /// Hosts one part of a dock layout, e.g. a tool window container being dragged.
    /// </summary>
    public class DockHost : Decorator
    {
    }
}
