/*
 * Carries a tab strip side as event data, fixed when the arguments are created.
 */
using ActiproSoftware.Windows.Controls;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.EventArguments
{
    public class TabStripSideEventArgs : EventArgs
    {
        public TabStripSideEventArgs(Side tabStripSide)
        {
            TabStripSide = tabStripSide;
        }

        public Side TabStripSide { get; }
    }
}
