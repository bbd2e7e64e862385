/*
 * A tree node view model that adds a folder type and path, and lets callers raise a property
 * change notification by name.
 */
using RENVINIX.Atlas.Platform.Presentation.Wpf.UserControls.FolderBrowser;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.UserControls
{
    public interface IFolderTreeNodeViewModel : ITreeNodeViewModel
    {
        void NotifyPropertyChanged(string propertyName = "");

        FolderType FolderType { get; set; }
        string Path { get; set; }
    }
}
