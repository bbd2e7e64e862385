/*
 * Builds toolbar container view models and hands each one the shared configuration service.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using RENVINIX.Atlas.Api.Presentation.Toolbar;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Toolbar;
using RENVINIX.Atlas.Api.Configuration;
using RENVINIX.Atlas.Api.Core.Diagnostics;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Toolbar
{
	[ExcludeFromCodeCoverage]
	internal sealed class ToolbarContainerViewModelFactory : IToolbarContainerViewModelFactory
	{
		private readonly IConfigurationService configurationService;
		private readonly ILogger logger;

		public ToolbarContainerViewModelFactory(IConfigurationService configurationService, ILogger logger)
		{
			this.configurationService = configurationService;
			this.logger = logger;
		}

		public IToolbarContainerViewModel Create(string name, IList<IToolbarItemViewModel> toolbarItems)
		{
			return new ToolbarContainerViewModel(name, toolbarItems, configurationService);
		}

		public IToolbarContainerViewModel Create(string name)
		{
			// Each call gets its own new empty list, so containers created by name never share
			// item lists. The registry uses this overload when a toolbar name first appears.
			return Create(name, new List<IToolbarItemViewModel>());
		}
	}
}
