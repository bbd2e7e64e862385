/*
 * Creates toolbar item view models. The overload without a tooltip forwards an empty string, which
 * matches the item's own shorter constructor.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Input;
using RENVINIX.Atlas.Api.Presentation.Toolbar;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Toolbar;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Toolbar
{
	[ExcludeFromCodeCoverage]
	internal sealed class ToolbarItemViewModelFactory : IToolbarItemViewModelFactory
	{
		public IToolbarItemViewModel Create(Guid sourceIdentifier, ICommand command, Uri image, string parentToolbarName, string name, string toolTip)
		{
			// Returns a new instance on every call. The registry calls this only when no item with
			// the same source identifier exists.
			return new ToolbarItemViewModel(sourceIdentifier, command, image, parentToolbarName, name, toolTip);
		}

		public IToolbarItemViewModel Create(Guid sourceIdentifier, ICommand command, Uri image, string parentToolbarName, string name)
		{
			return Create(sourceIdentifier, command, image, parentToolbarName, name, string.Empty);
		}
	}
}
