/*
 * Bindable state for one selectable session detail: a name, a checked flag and a list of values,
 * with each setter going through SetProperty.
 */
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Core.Presentation;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.PrintOptions;

public class SessionDetailViewModel: BindableBase
{
    public IDeferredNotificationObservableCollection<SessionDetailValue> Values { get; } = new DeferredNotificationObservableCollection<SessionDetailValue>();

    private bool isChecked;
    public bool IsChecked {
        get => isChecked;
        set => SetProperty(ref isChecked, value);
    }
    
    /// <summary>
    /// Lets callers match IsChecked change notifications by name without a string literal.
    /// </summary>
    public static string IsCheckedPropertyName => nameof(IsChecked);

    private string name;
    public string Name
    {
        get { return name; }
        set { SetProperty(ref name, value); }
    }
}
