/*
 * A disposable dock site with a settable serialization id and an event for changes to that id.
 * Other dock sites can be linked to it or unlinked from it.
 */
using System;
using System.Windows;
using ActiproSoftware.Windows.Controls.Docking;
using RENVINIX.Atlas.Api.Core;
using RENVINIX.Atlas.Api.Presentation.Pages;
using RENVINIX.Atlas.Api.Presentation.Workbooks;
using RENVINIX.Atlas.Api.Presentation.ViewModels;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Docking.Interfaces
{
    public interface IAtlasDockSite : IDisposable
    {
        string SerializationId { get; set; }
        event EventHandler SerializationIdChanged;
        void LinkDockSite(IAtlasDockSite atlasDockSite);
        void UnlinkDockSite(IAtlasDockSite atlasDockSite);
    }
}
