/*
 * Holds one menu registration, created by MenuRegistry and read by MenuManager to build items. The
 * last element of Path names the item and the earlier elements name its parents.
 */
using System;
using System.Windows.Input;
using RENVINIX.Atlas.Api.Presentation.Menu;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Menu
{
    internal sealed class MenuRegistration : IMenuRegistration
    {
        /// <summary>
        /// Forwards to the full constructor with a null command parameter.
        /// </summary>
        public MenuRegistration(Guid sourceIdentifier, ICommand command, string inputGestureText, bool isEnabled, bool isCheckable, int index, params string[] path) : this(sourceIdentifier, command, null, inputGestureText, isEnabled, isCheckable, index, path)
        {
        }

        public MenuRegistration(Guid sourceIdentifier, ICommand command, object commandParameter, string inputGestureText, bool isEnabled, bool isCheckable, int index, params string[] path)
        {
            SourceIdentifer = sourceIdentifier;
            Command = command;
            CommandParameter = commandParameter;
            InputGestureText = inputGestureText;
            IsEnabled = isEnabled;
            IsCheckable = isCheckable;
            Index = index;
            Path = path;
        }

        public ICommand Command { get; private set; }

        public object CommandParameter { get; private set; }

        /// <summary>
        /// MenuRegistry replaces an index of int.MaxValue with an automatically increasing value
        /// before creating this object.
        /// </summary>
        public int Index { get; private set; }

        public string InputGestureText { get; private set; }

        public bool IsCheckable { get; private set; }

        /// <summary>
        /// The only property with a public setter, so it can change after registration; MenuManager
        /// reads it on its next rebuild.
        /// </summary>
        public bool IsEnabled { get; set; }

        public string[] Path { get; private set; }

        public Guid SourceIdentifer { get; private set; }
    }
}
