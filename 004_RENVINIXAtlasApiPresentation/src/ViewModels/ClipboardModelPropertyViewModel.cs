/*
 * Wraps a ModelProperty as a selectable item with a display name fixed at construction; the second
 * constructor also passes an initial selection state to the base.
 */
namespace RENVINIX.Atlas.Api.Presentation.ViewModels;

using RENVINIX.Atlas.Api.Model;

public class ClipboardModelPropertyViewModel : SelectableWrapperViewModel<ModelProperty>
{
    public ClipboardModelPropertyViewModel(ModelProperty model, string displayName)
        : base(model)
    {
        this.DisplayName = displayName;
    }

    public ClipboardModelPropertyViewModel(ModelProperty model, bool isSelected, string displayName)
        : base(model, isSelected)
    {
        this.DisplayName = displayName;
    }

    public string DisplayName { get; private set; }
}
