using System.Windows.Controls;
using RENVINIX.Atlas.Api.Presentation;
using RENVINIX.Atlas.Api.Presentation.Views;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.ParameterProperties;

/// <summary>
/// SelectedParameterPropertiesContainerView
/// </summary>
public partial class SelectedParameterPropertiesContainerView : UserControl, ISelectedParameterPropertiesContainerView, IView, IPropertiesContainerAutoHidePopout
{
    /// <summary>
    /// Initializes a new instance of the <see cref="SelectedParameterPropertiesContainerView"/> class.
    /// </summary>
    public SelectedParameterPropertiesContainerView()
    {
        InitializeComponent();
    }

    /// <inheritdoc/>
    public bool IsVisible => base.IsVisible;

    /// <inheritdoc/>
    object IView.DataContext
    {
        get => base.DataContext;
        set => base.DataContext = value;
    }
}
