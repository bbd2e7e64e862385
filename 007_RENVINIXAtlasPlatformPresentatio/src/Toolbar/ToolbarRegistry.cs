/*
 * Keeps toolbar containers keyed by toolbar name and adds item view models to them. Register
 * creates a container the first time a name appears and adds an item unless one with the same
 * source identifier is already present. The generic overloads first resolve the command from the
 * Autofac lifetime scope. Retrieve finds containers by name and items by name within them, logging
 * and returning null on a miss.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using RENVINIX.Atlas.Api.Presentation.Toolbar;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Toolbar;
using Autofac;
using RENVINIX.Atlas.Api.Core.Diagnostics;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Toolbar
{
	internal sealed class ToolbarRegistry : IToolbarRegistry
	{
		private readonly ILifetimeScope lifetimeScope;
		private readonly ILogger logger;
		private readonly IToolbarContainerViewModelFactory toolbarContainerFactory;
		private readonly IToolbarItemViewModelFactory toolbarItemFactory;
		/// <summary>
		/// Keys use the default string comparison, so toolbar names are case-sensitive.
		/// </summary>
		private readonly ConcurrentDictionary<string, IToolbarContainerViewModel> toolbarContainersByName = new ConcurrentDictionary<string, IToolbarContainerViewModel>();

		public ToolbarRegistry(ILogger logger, ILifetimeScope lifetimeScope, IToolbarItemViewModelFactory toolbarItemFactory, IToolbarContainerViewModelFactory toolbarContainerFactory)
		{
			this.logger = logger;
			this.lifetimeScope = lifetimeScope;
			this.toolbarItemFactory = toolbarItemFactory;
			this.toolbarContainerFactory = toolbarContainerFactory;
		}

		public void Register(Guid sourceIdentity, ICommand command, Uri image, string parentToolbarName, string toolTip)
		{
			// Items registered without a name get an empty name. Retrieve with an empty name can
			// then reach only the first of them.
			Register(sourceIdentity, command, image, parentToolbarName, string.Empty, toolTip);
		}

		public void Register(Guid sourceIdentity, ICommand command, Uri image, string parentToolbarName, string name, string toolTip)
		{
			IToolbarContainerViewModel container;

			if (!toolbarContainersByName.TryGetValue(parentToolbarName, out container))
			{
				container = toolbarContainerFactory.Create(parentToolbarName);
				// If another thread added the same name between TryGetValue and TryAdd, TryAdd
				// fails, the error is logged and this item is not registered.
				if (!toolbarContainersByName.TryAdd(parentToolbarName, container))
				{
					logger.Error("Failed to create toolbar container: {0}.", parentToolbarName);
					return;
				}
			}

			// Duplicates are judged by source identifier alone. A second registration with the
			// same identifier but a different name or command is ignored silently.
			if (container.ToolbarItems.FirstOrDefault(x => x.SourceIdentifier == sourceIdentity) == null)
			{
				var toolbarItem = toolbarItemFactory.Create(sourceIdentity, command, image, parentToolbarName, name, toolTip);
				container.AddToolbar(toolbarItem);
			}
		}

		public void Register<TCommand>(Guid sourceIdentity, Uri image, string parentToolbarName, string name, string toolTip) where TCommand : ICommand
		{
			// The command is resolved before the duplicate check, so resolution happens even when
			// the item is then ignored.
			Register(sourceIdentity, lifetimeScope.ResolveType<TCommand>(), image, parentToolbarName, name, toolTip);
		}

		public void Register<TCommand>(Guid sourceIdentity, Uri image, string parentToolbarName, string toolTip) where TCommand : ICommand
		{
			Register<TCommand>(sourceIdentity, image, parentToolbarName, string.Empty, toolTip);
		}

		public IToolbarContainerViewModel Retrieve(string parentToolbarName)
		{
			if (toolbarContainersByName.TryGetValue(parentToolbarName, out var toolbarContainer))
			{
				return toolbarContainer;
			}

			logger.Error("Failed to find toolbar \"{0}\" amongst registered toolbars.", parentToolbarName);
			return null;
		}

		public IToolbarItemViewModel Retrieve(string parentToolbarName, string name)
		{
			IToolbarItemViewModel toolbarItemViewModel = null;
			var toolbarItemContainer = Retrieve(parentToolbarName);

			if (toolbarItemContainer != null)
			{
				// If two items share a name, the first one added wins.
				toolbarItemViewModel = toolbarItemContainer.ToolbarItems.FirstOrDefault(x => x.Name == name);
				if (toolbarItemViewModel == null)
				{
					logger.Error("Failed to find the toolbar item '{0}' in the toolbar '{1}'", name, parentToolbarName);
				}
			}
			else
			{
				logger.Error("Failed to retrieve toolbar item {0}->{1} because the parent toolbar container could not be found.", parentToolbarName, name);
			}

			return toolbarItemViewModel;
		}

		public IEnumerable<IToolbarContainerViewModel> RetrieveAll()
		{
			return toolbarContainersByName.Values;
		}
	}
}
