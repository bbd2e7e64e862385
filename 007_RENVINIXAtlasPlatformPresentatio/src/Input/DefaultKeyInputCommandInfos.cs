/*
 * Declares the shell's default keyboard shortcuts. Each sealed class fixes one command id, its
 * menu text from the presentation resources and a single key gesture, so an instance is created
 * without constructor arguments.
 */
using System;
using System.Windows.Input;
using RENVINIX.Atlas.Api.Presentation.Input;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Properties;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Input
{
	/// <summary>
	/// A shell command bound to the one key its menu item shows. PresentationModule registers every
	/// concrete IKeyInputCommandInfo of this assembly, InputServiceInitialiser hands them to the
	/// input command service, and the initialisers register the handlers by the same InputCommandId.
	/// </summary>
	internal abstract class DefaultKeyInputCommandInfo : KeyInputCommandInfoBase
	{
		/// <summary>
		/// Wraps the key and modifiers in a one-element gesture array for the base class, so each
		/// command here answers to exactly one gesture.
		/// </summary>
		protected DefaultKeyInputCommandInfo(Guid commandId, string description, Key key, ModifierKeys modifiers)
			: base(commandId, description, new IInputGesture[] { new KeyInputGesture(key, modifiers) })
		{
		}
	}

	/// <summary>
	/// The parameterless primary constructor passes fixed values to the base, so every instance of
	/// one class is identical.
	/// </summary>
	internal sealed class OpenWorkbookKeyInputCommandInfo() : DefaultKeyInputCommandInfo(InputCommandId.OpenWorkbook, PresentationResources.MenuFileOpen, Key.O, ModifierKeys.Control);

	internal sealed class SaveWorkbookKeyInputCommandInfo() : DefaultKeyInputCommandInfo(InputCommandId.SaveWorkbook, PresentationResources.MenuFileSave, Key.S, ModifierKeys.Control);

	internal sealed class SaveAsWorkbookKeyInputCommandInfo() : DefaultKeyInputCommandInfo(InputCommandId.SaveAsWorkbook, PresentationResources.MenuFileSaveAs, Key.F5, ModifierKeys.Alt);

	/// <summary>
	/// F11 alone toggles full screen; HideAllTitleBars uses Ctrl+F11, so the two gestures differ
	/// only by the Control modifier.
	/// </summary>
	internal sealed class ToggleFullScreenKeyInputCommandInfo() : DefaultKeyInputCommandInfo(InputCommandId.ToggleFullScreen, PresentationResources.MenuViewFullScreen, Key.F11, ModifierKeys.None);

	internal sealed class ToggleTitleBarKeyInputCommandInfo() : DefaultKeyInputCommandInfo(InputCommandId.ToggleTitleBar, PresentationResources.MenuViewToggleCurrentTitleBar, Key.F10, ModifierKeys.Control);

	internal sealed class HideAllTitleBarsKeyInputCommandInfo() : DefaultKeyInputCommandInfo(InputCommandId.HideAllTitleBars, PresentationResources.MenuViewHideAllTitleBars, Key.F11, ModifierKeys.Control);

	internal sealed class ShowAllTitleBarsKeyInputCommandInfo() : DefaultKeyInputCommandInfo(InputCommandId.ShowAllTitleBars, PresentationResources.MenuViewShowAllTitleBars, Key.F12, ModifierKeys.Control);

	/// <summary>
	/// Unlike the Ctrl+O and Ctrl+S commands, this letter-key gesture carries no modifier keys.
	/// </summary>
	internal sealed class ShowParameterBrowserKeyInputCommandInfo() : DefaultKeyInputCommandInfo(InputCommandId.ShowParameterBrowser, PresentationResources.MenuViewParameterBrowser, Key.P, ModifierKeys.None);
}
