/*
 * Adds a check state to a tree node. It raises PropertyChanged only when the value really changes,
 * and does so through the base node's overridable NotifyPropertyChanged.
 */
namespace RENVINIX.Atlas.Platform.Presentation.Wpf.UserControls.FolderBrowser
{
    /// <summary>
    /// A tree node with a check box state.
    /// </summary>
    public class CheckableTreeNodeViewModel : TreeNodeViewModel
    {
        private bool isChecked;

        public bool IsChecked
        {
            get => this.isChecked;
            set
            {
                if (this.isChecked == value)
                {
                    return;
                }

                this.isChecked = value;
                this.NotifyPropertyChanged(nameof(this.IsChecked));
            }
        }
    }
}
