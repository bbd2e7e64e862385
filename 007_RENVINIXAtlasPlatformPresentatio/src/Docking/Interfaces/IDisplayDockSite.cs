
namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Docking.Interfaces
{
    /// <summary>
    /// A dock site that hosts displays; ParentScopeIndentity names the scope (page) it belongs to.
    /// </summary>
    public interface IDisplayDockSite : IAtlasDockSite
    {
        string ParentScopeIndentity { get; set; }
    }
}
