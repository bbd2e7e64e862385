/*
 * Creates folder tree nodes through five overloads: from name and path, optionally adding an
 * editable flag and then a folder type; from name and folder type alone; or from only an expanded
 * flag.
 */
using RENVINIX.Atlas.Platform.Presentation.Wpf.UserControls.FolderBrowser;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.UserControls
{
    public interface IFolderTreeNodeViewModelFactory
    {
        IFolderTreeNodeViewModel Create(string name, string path);
        IFolderTreeNodeViewModel Create(string name, string path, bool isEditable);
        IFolderTreeNodeViewModel Create(string name, string path, bool isEditable, FolderType folderType);
        IFolderTreeNodeViewModel Create(string name, FolderType folderType);
        IFolderTreeNodeViewModel Create(bool isExpanded);
    }
}
