
namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Docking.Interfaces
{
    /// <summary>
    /// Marks the dock site of a page, which gets the page context menu.
    /// </summary>
    public interface IPageDockSite : IAtlasDockSite
    {
    }
}
