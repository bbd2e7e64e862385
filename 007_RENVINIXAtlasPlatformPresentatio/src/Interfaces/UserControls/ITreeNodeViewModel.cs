/*
 * A tree node with an observable collection of child nodes, a name and image, a default action
 * command and a free Tag object. It has flags for dragging, editing, expansion, loading,
 * selectability and selection, and redeclares ToString on the interface.
 */
using System.Collections.ObjectModel;
using System.Windows.Media;
using ActiproSoftware.Windows.Input;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.UserControls
{
    public interface ITreeNodeViewModel
    {
        ObservableCollection<ITreeNodeViewModel> Children { get; }
        DelegateCommand<object> DefaultActionCommand { get; set; }
        ImageSource ImageSource { get; set; }
        bool IsDraggable { get; set; }
        bool IsEditable { get; set; }
        bool IsEditing { get; set; }
        bool IsExpanded { get; set; }
        bool IsLoading { get; set; }
        bool IsSelectable { get; set; }
        bool IsSelected { get; set; }
        string Name { get; set; }
        object Tag { get; set; }

        string ToString();
    }
}
