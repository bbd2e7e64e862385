/*
 * Reads and writes two docking appearance settings, tab overflow behaviour and tab strip side,
 * registers their defaults, and declares a change event for each. Its members match
 * IAppearenceConfigurationService one for one.
 */
using System;
using ActiproSoftware.Windows.Controls;
using ActiproSoftware.Windows.Controls.Docking;
using RENVINIX.Atlas.Platform.Presentation.Wpf.EventArguments;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Configuration
{
    internal interface ITextSessionFormatConfigurationService
    {
        void RegisterDefaults();
        event EventHandler<TabStripSideEventArgs> TabStripSideChanged;

        TabOverflowBehavior GetTabOverflowSetting();
        void WriteTabOverflowSetting(TabOverflowBehavior newTabOverflow);
        event EventHandler<TabOverflowEventArgs> TabOverflowChanged;

        Side GetTabStripSideSetting();
        void WriteTabStripSetting(Side newTabStrip);
    }
}
