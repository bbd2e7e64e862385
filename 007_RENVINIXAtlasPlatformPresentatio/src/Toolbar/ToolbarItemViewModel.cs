/*
 * Holds one toolbar button's command, image, owning toolbar name, name, tooltip and source
 * identifier, all fixed after construction. The IsEnabled flag can change, and it notifies
 * bindings.
 */
using System;
using System.Windows.Input;
using RENVINIX.Atlas.Api.Presentation.ViewModels;
using RENVINIX.Atlas.Api.Presentation.Toolbar;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Toolbar
{
	internal sealed class ToolbarItemViewModel : ViewModelBase, IToolbarItemViewModel
	{
		private bool isEnabled;

		public ToolbarItemViewModel(Guid sourceIdentifier, ICommand command, Uri image, string parentToolbarName, string name, string toolTip)
		{
			SourceIdentifier = sourceIdentifier;
			Command = command;
			Image = image;
			ParentToolbarName = parentToolbarName;
			Name = name;
			// Items start enabled, and this first assignment already raises a notification.
			IsEnabled = true;
			ToolTip = toolTip;
		}

		/// <summary>
		/// Without a tooltip the item gets an empty string, not null.
		/// </summary>
		public ToolbarItemViewModel(Guid sourceIdentifier, ICommand command, Uri image, string parentToolbarName, string name)
			:this(sourceIdentifier, command, image, parentToolbarName, name, string.Empty)
		{}

		public ICommand Command { get; private set; }

		public Uri Image { get; private set; }

		public bool IsEnabled
		{
			get
			{
				return isEnabled;
			}
			set
			{
				// There is no equality check, so every assignment, even of the current value,
				// raises a change notification.
				isEnabled = value;
				NotifyPropertyChanged("IsEnabled");
			}
		}

		public string Name { get; private set; }

		public string ParentToolbarName { get; private set; }

		public Guid SourceIdentifier { get; private set; }

		public string ToolTip { get; private set; }
	}
}
