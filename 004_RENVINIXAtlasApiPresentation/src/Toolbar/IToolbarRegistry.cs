/*
 * Declares a registry that adds toolbar commands and reads them back by toolbar name. Each
 * registration carries a source Guid, an image Uri, a parent toolbar name and a tooltip. Reads
 * return a whole container, one item by toolbar and item name, or every container.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace RENVINIX.Atlas.Api.Presentation.Toolbar
{
  public interface IToolbarRegistry
  {
    void Register(Guid sourceIdentity, ICommand command, Uri image, string parentToolbarName, string toolTip);
    void Register(Guid sourceIdentity, ICommand command, Uri image, string parentToolbarName, string name, string toolTip);
    /// <summary>
    /// The generic overloads take the command as a type argument constrained to ICommand instead of
    /// an instance. Each pair differs only by the optional item name.
    /// </summary>
    void Register<TCommand>(Guid sourceIdentity, Uri image, string parentToolbarName, string name, string toolTip) where TCommand : ICommand;
    void Register<TCommand>(Guid sourceIdentity, Uri image, string parentToolbarName, string toolTip) where TCommand : ICommand;

    IToolbarContainerViewModel Retrieve(string parentToolbarName);
    IToolbarItemViewModel Retrieve(string parentToolbarName, string name);
    IEnumerable<IToolbarContainerViewModel> RetrieveAll();
  }
}
