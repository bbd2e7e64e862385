using RENVINIX.Atlas.Api.Core.Signals;

namespace RENVINIX.Atlas.Api.Signals
{
    /// <summary>
    /// Carries an already built display object, unlike AddDisplayArgs, which names a display type
    /// to create.
    /// </summary>
    public sealed class AddImportedDisplay : SignalBase<AddImportedDisplayArgs>
    {
        public AddImportedDisplay(AddImportedDisplayArgs data) : base(data)
        {

        }
    }

    /// <summary>
    /// This signal is used to add a new popup display to the page.
    /// </summary>
    public sealed class AddImportedDisplayArgs
    {
        public AddImportedDisplayArgs(Model.Display display)
        {
            // The display is held by reference, so the receiver gets the very instance the sender
            // built.
            Display = display;
        }

        public Model.Display Display { get; }
    }
}
