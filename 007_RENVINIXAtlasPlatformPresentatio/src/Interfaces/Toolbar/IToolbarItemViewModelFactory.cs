/*
 * Creates a toolbar item view model from a source Guid, command, image URI, parent toolbar name
 * and name. An overload also takes a tooltip.
 */
using System;
using System.Windows.Input;
using RENVINIX.Atlas.Api.Presentation.Toolbar;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Toolbar
{
    internal interface IToolbarItemViewModelFactory
    {
        IToolbarItemViewModel Create(Guid sourceIdentifier, ICommand command, Uri image, string parentToolbarName, string name, string toolTip);
        IToolbarItemViewModel Create(Guid sourceIdentifier, ICommand command, Uri image, string parentToolbarName, string name);
    }
}
