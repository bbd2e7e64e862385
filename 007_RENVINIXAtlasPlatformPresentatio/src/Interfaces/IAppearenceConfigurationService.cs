/*
 * Reads and writes the docking tab overflow behaviour and tab strip side, registers defaults, and
 * declares a change event for each setting. It is public and has the same members as the internal
 * ITextSessionFormatConfigurationService.
 */
using System;
using ActiproSoftware.Windows.Controls;
using ActiproSoftware.Windows.Controls.Docking;
using RENVINIX.Atlas.Platform.Presentation.Wpf.EventArguments;
using RENVINIX.Atlas.Api.Presentation.Configuration;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces
{
    public interface IAppearenceConfigurationService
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
