/*
 * Changes the enabled state of one registered toolbar item, found through the registry by toolbar
 * name and item name.
 */
using RENVINIX.Atlas.Api.Presentation.Toolbar;
using RENVINIX.Atlas.Api.Core.Diagnostics;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Toolbar
{
	internal sealed class ToolbarManager : IToolbarManager
	{
		private readonly ILogger logger;
		private readonly IToolbarRegistry toolbarRegistry;

		public ToolbarManager(ILogger logger, IToolbarRegistry toolbarRegistry)
		{
			this.logger = logger;
			this.toolbarRegistry = toolbarRegistry;
		}

		public void SetIsEnabled(string parentToolbarName, string name, bool value)
		{
			var viewModel = toolbarRegistry.Retrieve(parentToolbarName, name);

			// The registry has already logged the missing toolbar or item, so a miss is logged
			// again here and the call returns with nothing changed.
			if (viewModel == null)
			{
				logger.Error("Failed to set the IsEnabled stage of toolbar item {0}->{1} as is could not be found.", parentToolbarName, name);
				return;
			}

			logger.Trace("Setting the IsEnabled state of the toolbar item {0}->{1} to {2}.", parentToolbarName, name, value.ToString());
			viewModel.IsEnabled = value;
		}
	}
}
