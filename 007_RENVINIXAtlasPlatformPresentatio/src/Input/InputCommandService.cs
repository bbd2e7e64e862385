/*
 * Routes WPF key presses to command handlers that view models register under their own Guid.
 * Commands that pair an id with key gestures go into a shared list, and storing the first one
 * hooks a class-level PreviewKeyDown handler on every FrameworkElement. On each key press the
 * handler finds the owning view model, either from a hosted window or key-handling view or by
 * walking up the visual tree. It then remaps numpad keys while NumLock is on and collects the
 * commands whose gesture matches exactly. That view model's preview handler may suppress the
 * input; otherwise matching handlers from all view models run by descending priority.
 */
namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Input
{
    using RENVINIX.Atlas.Api.Core.Diagnostics;
    using RENVINIX.Atlas.Api.Presentation.Displays;
    using RENVINIX.Atlas.Api.Presentation.Input;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Interop;
    using System.Windows.Media;
    using RENVINIX.Atlas.Platform.Presentation;
    using RENVINIX.Atlas.Platform.Presentation.Wpf.UserControls.PropertyGrid;

    using ActiproSoftware.Windows.Controls.Grids;

    internal class InputCommandService : IInputCommandService
    {
        /// <summary>
        /// Holds only ValidInputCommandInfo instances with unique CommandIds; it is a plain List,
        /// unlike the two dictionaries.
        /// </summary>
        private readonly IList<IInputCommandInfo> commands;

        /// <summary>
        /// Maps a view model id to its handlers in the order they were added; the same handler can
        /// be added twice.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, IList<IInputCommandHandlerInfoBase>> handlers;

        private readonly ILogger logger;

        /// <summary>
        /// At most one preview handler per view model id, because RegisterPreviewKeyHandler uses
        /// TryAdd.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, Action<object, KeyInputInfo>> previewHandlers;

        /// <summary>
        /// Set once the class handler is hooked, so EventManager.RegisterClassHandler is called
        /// only once per service instance.
        /// </summary>
        private bool previewKeyDownEventInitialised;

        public InputCommandService(ILogger logger)
        {
            this.logger = logger;
            this.commands = new List<IInputCommandInfo>();
            this.handlers = new ConcurrentDictionary<Guid, IList<IInputCommandHandlerInfoBase>>();
            this.previewHandlers = new ConcurrentDictionary<Guid, Action<object, KeyInputInfo>>();
        }

        /// <summary>
        /// IsKeyToggled reports the NumLock toggle state, not whether the key is being held down.
        /// </summary>
        private static bool IsNumLockPressed
        {
            get { return Keyboard.IsKeyToggled(Key.NumLock); }
        }

        public void RegisterCommand(IInputCommandInfo inputCommandInfo)
        {
            // The first registration for a CommandId wins; later ones are logged and dropped.
            if (!this.CanRegisterCommandId(inputCommandInfo.CommandId))
            {
                this.logger.Warning("Command is already registered for this Guid: {0}", inputCommandInfo.CommandId);
                return;
            }

            // A command that is not a KeyInputCommandInfoBase is dropped silently, and the event
            // hook is not installed for it.
            if (!(inputCommandInfo as KeyInputCommandInfoBase is { } keyInputCommandInfoBase))
            {
                return;
            }

            // Any gesture that is not an IKeyInputGesture makes ToList throw InvalidCastException;
            // a command with no gestures is dropped.
            var gestures = GetValidGestures(inputCommandInfo.DefaultGestures);
            if (!gestures.Any())
            {
                return;
            }

            var commandInfo = new ValidInputCommandInfo(keyInputCommandInfoBase.CommandId,
                                                        keyInputCommandInfoBase.Description,
                                                        gestures);
            this.commands.Add(commandInfo);
            foreach (var inputGesture in commandInfo.DefaultGestures.Cast<IKeyInputGesture>())
            {
                this.logger.Trace("New command registered: {0}, key: {1}, modifier: {2}",
                    inputCommandInfo.CommandId,
                    inputGesture.Key,
                    inputGesture.Modifiers);
            }

            // The hook is installed only after at least one command is stored, which is why
            // OnPreviewKeyDownEvent can rely on commands being present.
            this.RegisterEventHandler();
        }

        public void RegisterHandler(Guid viewModelId, IInputCommandHandlerInfo inputCommandHandler)
        {
            if (inputCommandHandler.Action is null)
            {
                this.logger.Warning("No action supplied for command handler: {0}", inputCommandHandler.CommandId);
                return;
            }

            // The handler is stored under the given view model, but at key time GetHandlers looks
            // at the handlers of every view model.
            this.RegisterHandlerInternal(viewModelId, inputCommandHandler);
        }

        public void RegisterHandler(Guid viewModelId, IInputCommandHandlerWithFeedbackInfo inputCommandHandlerWithFeedback)
        {
            if (inputCommandHandlerWithFeedback.Handle is null)
            {
                this.logger.Warning("No handle function supplied for command handler: {0}", inputCommandHandlerWithFeedback.CommandId);
                return;
            }

            this.RegisterHandlerInternal(viewModelId, inputCommandHandlerWithFeedback);
        }

        public void RegisterPreviewKeyHandler(Guid viewModelId, Action<object, KeyInputInfo> previewAction)
        {
            // If this view model already has a preview handler, the new action is ignored, yet the
            // trace below still reports a registration.
            this.previewHandlers.TryAdd(viewModelId, previewAction);
            this.logger.Trace("Preview handler registered for viewmodel ID: {0}", viewModelId);
        }

        public Key TranslateKey(Key key, ref ModifierKeys modifiers)
        {
            // Some key combinations need to be transposed when numlock is on:
            // numpad digit keys are translated to their navigation keys with the shift modifier added
            if (!IsNumLockPressed)
            {

                return key;
            }

            // Stays true for the nine mapped digits; NumPad5 and every other key fall to default,
            // so both key and modifiers come back unchanged. Example: NumLock on, NumPad8 with
            // Ctrl gives Up with Ctrl|Shift.
            bool replaceModifier = true;

            switch (key)
            {
                case Key.NumPad0:
                    key = Key.Insert;
                    break;
                case Key.NumPad1:
                    key = Key.End;
                    break;
                case Key.NumPad2:
                    key = Key.Down;
                    break;
                case Key.NumPad3:
                    key = Key.PageDown;
                    break;
                case Key.NumPad4:
                    key = Key.Left;
                    break;
                case Key.NumPad6:
                    key = Key.Right;
                    break;
                case Key.NumPad7:
                    key = Key.Home;
                    break;
                case Key.NumPad8:
                    key = Key.Up;
                    break;
                case Key.NumPad9:
                    key = Key.PageUp;
                    break;
                default:
                    replaceModifier = false;
                    break;
            }

            if (replaceModifier)
            {
                // OR-ing keeps whatever modifiers were already held.
                modifiers |= ModifierKeys.Shift;
            }

            return key;
        }

        public void UnregisterHandlers(Guid viewModelId)
        {
            // Removes every handler of this view model at once; an unknown id is a no-op.
            this.handlers.TryRemove(viewModelId, out _);
            this.logger.Trace("Command handlers unregistered for viewmodel ID: {0}", viewModelId);
        }

        public void UnregisterPreviewKeyHandler(Guid viewModelId)
        {
            this.previewHandlers.TryRemove(viewModelId, out _);
            this.logger.Trace("Preview handlers unregistered for viewmodel ID: {0}", viewModelId);
        }

        private bool CanRegisterCommandId(Guid commandId)
        {
            // Linear scan of the command list; the check is the only thing that keeps CommandIds
            // unique.
            return this.commands.FirstOrDefault(g => g.CommandId.Equals(commandId)) is null;
        }

        private IInputCommandInfo[] GetCommands(IKeyInputGesture inputInfo)
        {
            // Key and modifiers must both match exactly. For example, a gesture of OemQuestion
            // with no modifiers does not match Shift+OemQuestion.
            return this.commands
                .Where(c => c.DefaultGestures.Cast<IKeyInputGesture>()
                    .Any(g => g.Key == inputInfo.Key && g.Modifiers == inputInfo.Modifiers)).ToArray();
        }

        private IEnumerable<IInputCommandHandlerInfoBase> GetHandlers(IEnumerable<IInputCommandInfo> qualifyingCommands)
        {
            // Flattens the handlers of all view models. Join then returns them grouped in the
            // order of the qualifying commands, with each group in registration order.
            var allHandlers = this.handlers.SelectMany(x => x.Value);
            var handlers = qualifyingCommands
                .Join(allHandlers,
                      c => c.CommandId,
                      h => h.CommandId,
                      (c, h) => h)
                .ToList();
            return handlers;
        }

        private static IList<IInputGesture> GetValidGestures(IEnumerable<IInputGesture> gestures)
        {
            return gestures.Cast<IKeyInputGesture>().ToList<IInputGesture>();
        }

        private bool HandleInput(object sender, KeyInputInfo inputInfo, bool isRepeat)
        {
            var commands = this.GetCommands(inputInfo);
            // No command matches the key, so the caller leaves the event unhandled and WPF routing
            // goes on.
            if (commands is null || !commands.Any())
            {
                return false;
            }

            // Preview Input
            this.PreviewInput(sender, inputInfo, commands);

            // If preview handling has indicated that the input should be suppressed, do not continue handling
            if (inputInfo.IsSuppressed)
            {
                return false;
            }

            var handlers = this.GetHandlers(commands);
            var handledInput = false;

            // OrderByDescending is stable, so handlers with equal priority keep the Join order.
            foreach (var handler in handlers.OrderByDescending(h => h.Priority))
            {
                // Execute if the handler allows repetition, OR this is a non-repeat keypress
                if (!(!handler.AllowRepeat && isRepeat))
                {
                    // A plain action always counts as handled and never stops the loop. A feedback
                    // handler that returns true stops the loop; one that returns false resets the
                    // result. Example: priority 10 plain action, then priority 5 feedback
                    // returning false, gives false.
                    if (handler is IInputCommandHandlerInfo info)
                    {
                        info.Action(sender, inputInfo);
                        handledInput = true;
                    }
                    else if (handler is IInputCommandHandlerWithFeedbackInfo infoWithFeedback)
                    {
                        handledInput = infoWithFeedback.Handle(sender, inputInfo);
                        if (handledInput is true)
                        {
                            break;
                        }
                    }
                }
            }

            return handledInput;
        }
        /// <summary>
        /// Returns true whenever a view model was found, even if no handler took the key, so the
        /// visual-tree walk is skipped.
        /// </summary>
        private bool HandleWinFormsPreviewKeyDownEvent(KeyEventArgs eventArgs)
        {
            // An HwndHost is itself a FrameworkElement, so its DataContext is read directly and no
            // tree walk is needed.
            var originalSource = eventArgs.OriginalSource as HwndHost;
            if (originalSource is not null)
            {
                if (eventArgs.OriginalSource is FrameworkElement keyHandlingView)
                {
                    var keyHandling = keyHandlingView.DataContext as IKeyHandlingSupported;
                    if (keyHandling is not null)
                    {
                        this.ProcessKeyHandlingViewModel(originalSource,
                                                         keyHandling.InstanceIdentifier,
                                                         eventArgs);
                        return true;
                    }
                }
            }

            // Otherwise the source itself must be an IKeyHandlingView whose DataContext supports
            // key handling.
            if (eventArgs.OriginalSource is not IKeyHandlingView originalSource2
                || originalSource2.DataContext is not IKeyHandlingSupported keyHandling2)
            {
                return false;
            }

            this.ProcessKeyHandlingViewModel(originalSource2,
                                             keyHandling2.InstanceIdentifier,
                                             eventArgs);
            return true;
        }

        /// <summary>
        /// Walks up from the source to the nearest ancestor whose DataContext supports key
        /// handling, and uses that view model's InstanceIdentifier.
        /// </summary>
        private void HandleWpfPreviewKeyDownEvent(KeyEventArgs eventArgs)
        {
            if (!(eventArgs.OriginalSource is FrameworkElement))
            {
                this.logger.Information($"Preview Key Down event failed for {eventArgs.OriginalSource}");
                return;
            }

            var item = (FrameworkElement)eventArgs.OriginalSource;

            DependencyObject parent = item;

            while (parent is not null)
            {
                if (parent is FrameworkElement element)
                {
                    // Checked before the DataContext on the same element, so keys typed inside a
                    // TextBox or property grid are never routed, even when a key-handling view
                    // model is higher up.
                    if (KeyHandlingIsUnsupportedOnThisType(element))
                    {
                        return;
                    }

                    if (element.DataContext is IKeyHandlingSupported keyHandling)
                    {
                        this.ProcessKeyHandlingViewModel(element, keyHandling.InstanceIdentifier, eventArgs);
                        return;
                    }
                }

                // The loop ends when GetParent returns null at the root of the visual tree.
                parent = VisualTreeHelper.GetParent(parent);
            }
        }

        private static bool KeyHandlingIsUnsupportedOnThisType(FrameworkElement element)
        {
            return element is PropertyGrid 
                || element is AtlasPropertyGrid 
                || element is System.Windows.Controls.TextBox;
        }

        private void OnPreviewKeyDownEvent(object sender, KeyEventArgs eventArgs)
        {
            // With no commands nothing can match, so the walk is skipped for every key press.
            if (this.commands.Count == 0)
            {
                return;
            }

            // Sources that carry their own view model are tried first; the tree walk is the
            // fallback.
            if (this.HandleWinFormsPreviewKeyDownEvent(eventArgs))
            {
                return;
            }

            this.HandleWpfPreviewKeyDownEvent(eventArgs);
        }

        private void PreviewInput(object sender, KeyInputInfo inputInfo, IInputCommandInfo[] qualifyingCommands)
        {
            foreach (var kvp in this.previewHandlers)
            {
                var viewModelId = kvp.Key;
                var previewAction = kvp.Value;
                // Only the preview handler of the view model that produced the key runs; the
                // others are passed over.
                if (viewModelId == inputInfo.ViewModelId)
                {
                    var commandInfo = qualifyingCommands
                        .Where(command => command.DefaultGestures.Cast<IKeyInputGesture>()
                            .Any(gesture => inputInfo.Key == gesture.Key &&
                                            inputInfo.Modifiers == gesture.Modifiers))
                        .FirstOrDefault();
                    if (commandInfo is not null)
                    {
                        // Writes the first matching command's id into inputInfo so the preview
                        // action can see which command is about to fire.
                        inputInfo.CommandId = commandInfo.CommandId;
                        previewAction(sender, inputInfo);
                    }
                    // Returns after the matching view model even when no command matched, because
                    // keys in the dictionary are unique.
                    return;
                }
            }
        }

        private void ProcessKeyHandlingViewModel(object sender, Guid instanceIdentifier, KeyEventArgs eventArgs)
        {
            // The modifiers are copied into a local variable so that TranslateKey can add Shift to
            // the value passed by ref.
            var modifiers = eventArgs.KeyboardDevice.Modifiers;
            var key = this.TranslateKey(eventArgs.Key, ref modifiers);
            var inputInfo = new KeyInputInfo(instanceIdentifier, key, modifiers);
            var handledInput = this.HandleInput(sender, inputInfo, eventArgs.IsRepeat);
            if (handledInput)
            {
                // Marked handled only on success, so unclaimed keys keep routing to the focused
                // control.
                eventArgs.Handled = true;
            }
        }

        private void RegisterEventHandler()
        {
            if (this.previewKeyDownEventInitialised)
            {
                return;
            }

            EventManager.RegisterClassHandler(typeof(FrameworkElement),
                                              Keyboard.PreviewKeyDownEvent,
                                              new KeyEventHandler(this.OnPreviewKeyDownEvent));
            this.previewKeyDownEventInitialised = true;
        }

        private void RegisterHandlerInternal(Guid viewModelId, IInputCommandHandlerInfoBase inputCommandHandler)
        {
            // The list is created when a view model gets its first handler; later handlers are
            // appended to the same instance.
            if (!this.handlers.TryGetValue(viewModelId, out var viewModelHandlers))
            {
                viewModelHandlers = new List<IInputCommandHandlerInfoBase>();
                this.handlers.TryAdd(viewModelId, viewModelHandlers);
            }

            viewModelHandlers.Add(inputCommandHandler);
            this.logger.Trace("Command handler registered: {0} for viewmodel ID: {1}", inputCommandHandler.CommandId, viewModelId);
        }

        /// <summary>
        /// Concrete type used to store a command after its gestures have been cast and listed.
        /// </summary>
        internal class ValidInputCommandInfo : KeyInputCommandInfoBase
        {
            public ValidInputCommandInfo(Guid commandId, string description, IEnumerable<IInputGesture> defaultGestures) : base(commandId, description, defaultGestures)
            {
            }
        }
    }
}
