/*
 * Binds keyboard shortcuts to actions: ICommand types resolved from the lifetime scope, plus two
 * display shortcuts, OemQuestion for display properties and OemSemicolon for the parameter
 * browser. Each shortcut registers an action with a key handling service and a command with the
 * input command service. The key handling service is created lazily under this instance's own
 * Guid. Each display shortcut is registered once, for the first display type; later types only
 * join that shortcut's type set. At key time the action runs only if the active display's type is
 * assignable to a type in the set.
 */
using Autofac;
using RENVINIX.Atlas.Api.Plugins;
using RENVINIX.Atlas.Api.Presentation.Displays;
using RENVINIX.Atlas.Api.Presentation.Input;
using RENVINIX.Atlas.Api.Presentation.Plugins;
using RENVINIX.Atlas.Api.Presentation.ViewModels;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Properties;
using RENVINIX.Atlas.Platform.Services;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Input
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Input;

    internal sealed class KeyActionService : LifetimeScopeServiceBase, IKeyActionService
    {
        private readonly IActiveDisplayManager activeDisplayManager;

        private readonly IAtlasPluginManager atlasPluginManager;

        private readonly IDisplayPropertiesController displayPropertiesController;

        private readonly IInputCommandService inputCommandService;

        /// <summary>
        /// Creation is deferred until the first registration, and keyHandlingServiceReference
        /// identifies this service to the factory.
        /// </summary>
        private readonly Lazy<IKeyHandlingService> keyHandlingService;

        /// <summary>
        /// This id and the two command ids are new Guids for every instance, so they differ each
        /// time the service is built.
        /// </summary>
        private readonly Guid keyHandlingServiceReference = Guid.NewGuid();

        /// <summary>
        /// Display types that enable the display-properties shortcut; the HashSet ignores a type
        /// added twice.
        /// </summary>
        private readonly ISet<Type> openDisplayPropertiesRegistrations = new HashSet<Type>();

        private readonly Guid openParameterBrowserCommandId = Guid.NewGuid();

        /// <summary>
        /// Command types passed to RegisterCommand&lt;TCommand&gt; and returned by
        /// GetRegisteredTypes; registering the same type twice adds it twice.
        /// </summary>
        private readonly ConcurrentBag<Type> registrations = new ConcurrentBag<Type>();

        private readonly Guid showDisplayPropertiesCommandId = Guid.NewGuid();

        private readonly ISet<Type> showPropertyBrowserRegistrations = new HashSet<Type>();

        public KeyActionService(IKeyHandlingServiceFactory keyHandlingServiceFactory, IInputCommandService inputCommandService, IActiveDisplayManager activeDisplayManager, IDisplayPropertiesController displayPropertiesController, IAtlasPluginManager atlasPluginManager, ILifetimeScope lifetimeScope)
            : base(lifetimeScope)
        {
            this.inputCommandService = inputCommandService;
            this.activeDisplayManager = activeDisplayManager;
            this.displayPropertiesController = displayPropertiesController;
            this.atlasPluginManager = atlasPluginManager;

            this.keyHandlingService =
                new Lazy<IKeyHandlingService>(() => keyHandlingServiceFactory.Create(this.keyHandlingServiceReference));
        }

        /// <summary>
        /// Register a command to return an instance of type <typeparamref name="TCommand" />
        /// </summary>
        /// <typeparam name="TCommand">Type of <see cref="ICommand" /> to return</typeparam>
        /// <param name="commandId">Unique identifier for command</param>
        /// <param name="key">Underlying <see cref="Key" /></param>
        /// <param name="modifiers">Underlying key <see cref="ModifierKeys" /></param>
        public void RegisterCommand<TCommand>(Guid commandId,
                                              Key key,
                                              ModifierKeys modifiers = ModifierKeys.None) where TCommand : ICommand
        {
            var commandType = typeof(TCommand);
            this.registrations.Add(commandType);
            // The command is created through Create on the first key press and then reused for
            // later presses.
            var command = new Lazy<ICommand>(() => this.Create<ICommand>(commandType));

            // CanExecute and Execute receive the sender (the element or host that raised the key);
            // the KeyInputInfo is not passed on.
            Action<object, KeyInputInfo> action = (sender, keyinFo) =>
            {
                var commandInstance = command.Value;
                if (commandInstance.CanExecute(sender))
                {
                    commandInstance.Execute(sender);
                }
            };

            // The key handler is registered before the command. If commandId is already taken,
            // InputCommandService rejects the command with a warning, but the handler has already
            // been added.
            this.RegisterGenericKeyHandler(commandId, 
                                           $"Execute: {typeof(TCommand).Name}",
                                           new KeyInputGesture(key, modifiers),
                                           action);
        }

        /// <summary>
        /// Same as the two generic methods below, but the display type is supplied at runtime.
        /// </summary>
        public void RegisterDefaultDisplayKeyHandlers(Type displayViewModelType)
        {
            this.RegisterKeyHandler(displayViewModelType,
                                    this.openDisplayPropertiesRegistrations,
                                    this.showDisplayPropertiesCommandId,
                                    PresentationResources.KeyActionShowDisplayPropertiesText,
                                    new KeyInputGesture(Key.OemQuestion, ModifierKeys.None),
                                    this.LaunchDisplayProperties);

            this.RegisterKeyHandler(displayViewModelType,
                                    this.showPropertyBrowserRegistrations,
                                    this.openParameterBrowserCommandId,
                                    PresentationResources.KeyActionShowParameterBrowserText,
                                    new KeyInputGesture(Key.OemSemicolon, ModifierKeys.None),
                                    this.LaunchParameterBrowser);
        }

        public void RegisterDisplayPropertiesKeyHandler<TDisplay>()
            where TDisplay : IDisplayViewModel
        {
            this.RegisterKeyHandler<TDisplay>(this.openDisplayPropertiesRegistrations,
                                              this.showDisplayPropertiesCommandId,
                                              PresentationResources.KeyActionShowDisplayPropertiesText,
                                              new KeyInputGesture(Key.OemQuestion, ModifierKeys.None),
                                              this.LaunchDisplayProperties);
        }

        public void RegisterParameterBrowserKeyHandler<TDisplay>()
            where TDisplay : IDisplayViewModel
        {
            this.RegisterKeyHandler<TDisplay>(this.showPropertyBrowserRegistrations,
                                              this.openParameterBrowserCommandId,
                                              PresentationResources.KeyActionShowParameterBrowserText,
                                              new KeyInputGesture(Key.OemSemicolon, ModifierKeys.None),
                                              this.LaunchParameterBrowser);
        }

        /// <inheritdoc />
        protected override IEnumerable<Type> GetRegisteredTypes()
        {
            // Returns the live bag, so types registered later also appear to anyone who enumerates
            // it again.
            return this.registrations;
        }

        private void LaunchDisplayProperties(object sender, KeyInputInfo keyInputInfo)
        {
            // Shows nothing unless the active display's type is in the display-properties set.
            if (!this.TryGetValidDisplayForRegistration(out var displayViewModel, this.openDisplayPropertiesRegistrations))
            {
                return;
            }

            // The active display chooses which properties view opens, at display level.
            this.displayPropertiesController.ShowDisplayProperties(displayViewModel.DisplayPropertiesViewName,
                                                                   Api.PropertyLevel.Display);
        }

        private void LaunchParameterBrowser(object sender, KeyInputInfo keyInputInfo)
        {
            // The display is used only as a gate here; none of its values reach the plugin.
            if (!this.TryGetValidDisplayForRegistration(out var displayViewModel, this.showPropertyBrowserRegistrations))
            {
                return;
            }

            // Takes the first enabled plugin in the parameter browser group that implements
            // IAtlasParameterBrowserPlugin; with none found, nothing is shown.
            var plugin = this.atlasPluginManager.GetEnabledPlugins(PresentationResources.PluginManagerGroupParameterBrowser)
                                                .OfType<IAtlasParameterBrowserPlugin>().FirstOrDefault();
            plugin?.Show();
        }

        private void RegisterGenericKeyHandler(Guid commandId,
                                               string description,
                                               KeyInputGesture keyInputGesture,
                                               Action<object, KeyInputInfo> action)
        {
            this.keyHandlingService.Value.RegisterKeyInputHandler(commandId, action, false);
            this.inputCommandService.RegisterCommand(new InputCommandInfo(commandId, description, keyInputGesture));
        }

        private void RegisterKeyHandler<TDisplay>(ISet<Type> registrations,
                                                  Guid commandId,
                                                  string description,
                                                  KeyInputGesture keyInputGesture,
                                                  Action<object, KeyInputInfo> action)
            where TDisplay : IDisplayViewModel
        {
            this.RegisterKeyHandler(typeof(TDisplay),
                                    registrations,
                                    commandId,
                                    description,
                                    keyInputGesture,
                                    action);
        }

        private void RegisterKeyHandler(Type displayType,
                                        ISet<Type> registrations,
                                        Guid commandId,
                                        string description,
                                        KeyInputGesture keyInputGesture,
                                        Action<object, KeyInputInfo> action)
        {
            // Only the first type for a set registers the handler and command. Example:
            // registering DisplayA and then DisplayB for display properties registers OemQuestion
            // once, and DisplayB only joins the set.
            if (registrations.Count == 0)
            {
                this.RegisterGenericKeyHandler(commandId,
                                               description,
                                               keyInputGesture,
                                               action);
            }

            // Added after the registration, so if registration throws, the set stays empty and the
            // next call tries again.
            registrations.Add(displayType);
        }

        /// <summary>
        /// Returns true only when a display is active and its type, or a base type or interface of
        /// it, is in registrations. The out value is the active display even when the result is
        /// false.
        /// </summary>
        private bool TryGetValidDisplayForRegistration(out IDisplayViewModel displayViewModel, IEnumerable<Type> registrations)
        {
            bool valid = false;
            displayViewModel = this.activeDisplayManager.GetActiveDisplay();

            // A display should be active to enter this method, but check just in case!
            if (displayViewModel is not null)
            {
                var displayViewModelType = displayViewModel.GetType();
                valid = registrations.Any(t => t.IsAssignableFrom(displayViewModelType));
            }

            return valid;
        }
    }
}
