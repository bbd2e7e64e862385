/*
 * Creates a named toolbar container view model, either from the name alone or with a list of
 * toolbar item view models.
 */
using System.Collections.Generic;
using RENVINIX.Atlas.Api.Presentation.Toolbar;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Toolbar
{
    internal interface IToolbarContainerViewModelFactory
    {
        IToolbarContainerViewModel Create(string name, IList<IToolbarItemViewModel> toolbarItems);
        IToolbarContainerViewModel Create(string name);
    }
}
