using System.Windows;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf
{
    /// <summary>
    /// Base of the application's modal dialog windows: centred on its owner, kept off the task
    /// bar, and closed by setting DialogResult as WPF does for any dialog.
    /// </summary>
    internal class AtlasDialogWindow : Window
    {
        public AtlasDialogWindow()
        {
            this.ShowInTaskbar = false;
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            this.ResizeMode = ResizeMode.CanResizeWithGrip;
        }
    }
}
