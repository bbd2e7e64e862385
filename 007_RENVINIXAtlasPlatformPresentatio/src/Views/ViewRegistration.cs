/*
 * Plain data record that ties a view name to the view type and view model type registered for it.
 */
using System;
using RENVINIX.Atlas.Api.Presentation.Views;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Views;

internal sealed class ViewRegistration : IViewRegistration
{
    public Type ViewModelType { get; set; }

    public string ViewName { get; set; }

    public Type ViewType { get; set; }
}
