/*
 * Carries an Actipro docking tab overflow behavior as event data, set in the constructor and
 * read-only afterward.
 */
using ActiproSoftware.Windows.Controls.Docking;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.EventArguments
{
    public class TabOverflowEventArgs : EventArgs
    {
        public TabOverflowEventArgs(TabOverflowBehavior tabOverflowBehavior)
        {
            TabOverflowBehavior = tabOverflowBehavior;
        }

        public TabOverflowBehavior TabOverflowBehavior { get; }
    }
}
