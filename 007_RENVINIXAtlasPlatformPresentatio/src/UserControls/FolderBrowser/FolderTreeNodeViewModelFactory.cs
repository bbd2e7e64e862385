/*
 * Creates folder tree nodes for the folder browser. The overloads build on one another: name and
 * path first, then the editable flag, then the folder type. The name-and-type overload leaves Path
 * unset, and the bool overload makes an unnamed node with only IsExpanded set.
 */
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.UserControls;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.UserControls.FolderBrowser
{
    public sealed class FolderTreeNodeViewModelFactory : IFolderTreeNodeViewModelFactory
    {
        public IFolderTreeNodeViewModel Create(string name, string path)
        {
            return new FolderTreeNodeViewModel()
            {
                Name = name,
                Path = path,
            };
        }

        public IFolderTreeNodeViewModel Create(string name, string path, bool isEditable)
        {
            var folderViewModel = this.Create(name, path);
            folderViewModel.IsEditable = isEditable;
            return folderViewModel;
        }

        public IFolderTreeNodeViewModel Create(string name, string path, bool isEditable, FolderType folderType)
        {
            var folderViewModel = this.Create(name, path, isEditable);
            // Because this is set after construction, the node's FolderType setter runs and
            // refreshes the icon whenever the type differs from the default.
            folderViewModel.FolderType = folderType;
            return folderViewModel;
        }

        public IFolderTreeNodeViewModel Create(string name, FolderType folderType)
        {
            return new FolderTreeNodeViewModel()
            {
                Name = name,
                FolderType = folderType,
            };
        }

        public IFolderTreeNodeViewModel Create(bool isExpanded)
        {
            // Only IsExpanded is set; the name, path and folder type keep their defaults.
            return new FolderTreeNodeViewModel()
            {
                IsExpanded = isExpanded,
            };
        }
    }
}
