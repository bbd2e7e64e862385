/*
 * A folder tree node that picks a 16-pixel icon from the assembly's pack resources, based on its
 * FolderType and, for directories, on whether it is expanded. The icon is rebuilt in the
 * constructor, whenever FolderType changes, and whenever an IsExpanded change notification passes
 * through the overridden NotifyPropertyChanged.
 */
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.UserControls;

using System;
using System.Windows.Media.Imaging;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.UserControls.FolderBrowser
{
    public class FolderTreeNodeViewModel : CheckableTreeNodeViewModel, IFolderTreeNodeViewModel
    {
        private FolderType folderType;

        public FolderTreeNodeViewModel()
        {
            // This runs with the default FolderType value. Construction succeeds only if that
            // value is one of the handled cases, because any other value throws.
            UpdateImageSource();
        }

        public String Path { get; set; }

        public override void NotifyPropertyChanged(String propertyName = "")
        {
            base.NotifyPropertyChanged(propertyName);

            // Only directory icons depend on expansion, but the image is rebuilt for every node
            // type on this notification.
            if (propertyName == nameof(IsExpanded))
            {
                UpdateImageSource();
            }
        }

        private void UpdateImageSource()
        {
            var uriString = default(String);

            switch (this.FolderType)
            {
                case FolderType.Directory:
                    // A directory shows the open-folder icon while expanded and the closed one
                    // otherwise.
                    uriString = this.IsExpanded
                        ? "pack://application:,,,/RENVINIX.Atlas.Platform.Presentation.Wpf;component/Resources/FolderOpen16.png"
                        : "pack://application:,,,/RENVINIX.Atlas.Platform.Presentation.Wpf;component/Resources/FolderClosed16.png";
                    break;
                case FolderType.Server:
                    uriString = "pack://application:,,,/RENVINIX.Atlas.Platform.Presentation.Wpf;component/Resources/NetworkDrive16x16.png";
                    break;
                case FolderType.Drive:
                    uriString = "pack://application:,,,/RENVINIX.Atlas.Platform.Presentation.Wpf;component/Resources/LocalDrive16x16.png";
                    break;
                case FolderType.Network:
                    uriString = "pack://application:,,,/RENVINIX.Atlas.Platform.Presentation.Wpf;component/Resources/WebServer_16.png";
                    break;
                case FolderType.LocalMachine:
                    uriString = "pack://application:,,,/RENVINIX.Atlas.Platform.Presentation.Wpf;component/Resources/LocalFileSystemGroup16x16.png";
                    break;
                default:
                    // Any FolderType value without a case throws, from the constructor as well as
                    // from the setter.
                    throw new NotImplementedException("Unhandled FolderType enum");
            }

            var uri = new Uri(uriString, UriKind.Absolute);

            // Each update creates a new BitmapImage instead of reusing an earlier one.
            this.ImageSource = new BitmapImage(uri);
        }

        public FolderType FolderType
        {
            get
            {
                return this.folderType;
            }
            set
            {
                if (this.folderType == value)
                {
                    return;
                }

                this.folderType = value;
                // The notification for "FolderType" does not reach the IsExpanded check in the
                // override, so the icon must be updated explicitly here.
                NotifyPropertyChanged();
                UpdateImageSource();
            }
        }
    }
}
