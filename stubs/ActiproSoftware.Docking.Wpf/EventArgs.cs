// Stands in for the ActiproSoftware.Windows.Controls.Docking namespace (WPF control suite, docking part): plain stand-in.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using ActiproSoftware.Windows.Controls.Docking.Primitives;

namespace ActiproSoftware.Windows.Controls.Docking
{
    /// <summary>
    /// Carries the docking windows that an event is about.
    /// </summary>
    public class DockingWindowsEventArgs : EventArgs
    {
        public DockingWindowsEventArgs(IEnumerable<DockingWindow> windows)
        {
            this.Windows = new ReadOnlyCollection<DockingWindow>((windows ?? Enumerable.Empty<DockingWindow>()).ToList());
        }

        public IList<DockingWindow> Windows { get; }

        /// <summary>
        /// Before windows close: true keeps them open.
        /// </summary>
        public bool Cancel { get; set; }
    }

    /// <summary>
    /// Something a dragged window can dock onto.
    /// </summary>
    public interface IDockTarget
    {
        DockSite DockSite { get; }
    }

    /// <summary>
    /// Raised while windows are dragged over a dock target; handlers narrow the dock guides
    /// offered.
    /// </summary>
    public class DockingWindowsDragOverEventArgs : DockingWindowsEventArgs
    {
        public DockingWindowsDragOverEventArgs(DockHost draggedDockHost, IDockTarget target, DockGuideKinds allowedDockGuideKinds)
            : base(FindWindows(draggedDockHost))
        {
            this.DraggedDockHost = draggedDockHost;
            this.Target = target;
            this.AllowedDockGuideKinds = allowedDockGuideKinds;
        }

        public DockHost DraggedDockHost { get; }

        public IDockTarget Target { get; }

        public DockGuideKinds AllowedDockGuideKinds { get; set; }

        private static IEnumerable<DockingWindow> FindWindows(DockHost host)
        {
            return host?.Child switch
            {
                ToolWindowContainer container => container.Windows,
                DockingWindow window => new[] { window },
                _ => Enumerable.Empty<DockingWindow>(),
            };
        }
    }

    /// <summary>
    /// Raised when a docking menu opens, so handlers can change its items.
    /// </summary>
    public class DockingMenuEventArgs : EventArgs
    {
        public DockingMenuEventArgs(DockingWindow window, ContextMenu menu, DockingMenuKind kind)
        {
            this.Window = window;
            this.Menu = menu;
            this.Kind = kind;
        }

        public DockingWindow Window { get; }

        public ContextMenu Menu { get; }

        public DockingMenuKind Kind { get; }

        public bool Handled { get; set; }
    }
}
