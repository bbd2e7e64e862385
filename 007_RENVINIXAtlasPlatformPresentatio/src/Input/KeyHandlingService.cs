/*
 * Binds keyboard input handling to one view model id through the input command service. The
 * constructor registers a preview key handler for that id, and each handler registration uses the
 * same id with Medium priority. Disposal removes every handler registered under the id and the
 * preview handler. So the service's lifetime bounds all its key bindings.
 */
using System;
using RENVINIX.Atlas.Api.Core.System;
using RENVINIX.Atlas.Api.Presentation.Input;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Input
{
	internal sealed class KeyHandlingService : DisposableBase, IKeyHandlingService
	{
		private readonly Guid viewModelId;

		public KeyHandlingService(IInputCommandService inputCommandService, Guid viewModelId)
		{
			InputCommandService = inputCommandService;
			this.viewModelId = viewModelId;
			// The preview handler is registered before any command handler can be added, so
			// PreviewKeyHandler subscribers receive input from construction on.
			RegisterPreviewKeyHandler();
		}

		public event EventHandler<KeyInputInfo> PreviewKeyHandler;

		private IInputCommandService InputCommandService { get; set; }

		public void RegisterKeyInputHandler(Guid commandId, Action<object, KeyInputInfo> handler, bool allowRepeating = false)
		{
			var info = new KeyInputCommandHandlerInfo(commandId, handler, InputPriority.Medium, allowRepeating);
			InputCommandService.RegisterHandler(viewModelId, info);
		}

		public void RegisterSingleDisplayKeyInputHandler(Guid commandId, Func<object, KeyInputInfo, bool> handler, bool allowRepeating = false)
		{
			var info = new KeyInputCommandHandlerWithFeedbackInfo(commandId, handler, InputPriority.Medium, allowRepeating);
			InputCommandService.RegisterHandler(viewModelId, info);
		}

		protected override void OnDisposeManagedResources()
		{
			// One call removes all handlers registered under viewModelId, whichever of the two
			// methods added them.
			InputCommandService.UnregisterHandlers(viewModelId);
			UnregisterPreviewKeyHandler();
		}

		private void HandlePreviewKeyCommand(object sender, KeyInputInfo inputInfo)
		{
			// Copying the delegate first means a subscriber removed between the check and the call
			// cannot cause a null invocation; with no subscribers the input is ignored.
			var handler = PreviewKeyHandler;
			if (handler != null)
			{
				handler(sender, inputInfo);
			}
		}
		private void RegisterPreviewKeyHandler()
		{
			InputCommandService.RegisterPreviewKeyHandler(viewModelId, HandlePreviewKeyCommand);
		}

		private void UnregisterPreviewKeyHandler()
		{
			InputCommandService.UnregisterPreviewKeyHandler(viewModelId);
		}
	}
}
