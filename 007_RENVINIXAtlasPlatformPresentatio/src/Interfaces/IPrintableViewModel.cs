/*
 * Lets a view model be switched into or out of print mode.
 */
namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces
{
    public interface IPrintableViewModel
    {
        bool IsInPrintMode { get; set; }
    }
}
