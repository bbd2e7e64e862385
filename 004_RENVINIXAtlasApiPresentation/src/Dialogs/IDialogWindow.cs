using System.Windows;

using RENVINIX.Atlas.Api.Presentation.Views;

namespace RENVINIX.Atlas.Api.Presentation.Dialogs
{
    /// <summary>
    /// WPF Version of dialog window.
    /// </summary>
    public interface IDialogWindow : IView
    {
        /// <summary>
        /// A boolean value that signifies whether the ShowDialog method return true, false, or null
        /// </summary>
        bool? DialogResult { get; set; }
        /// <summary>
        /// Gets or sets the window that owns this dialog window. When this property is set by a script, the window in owner is set as the owner window for this dialog window.
        /// </summary>
        Window Owner { get; set; }
        /// <summary>
        /// Shows the window modally; the result is the same value as DialogResult.
        /// </summary>
        bool? ShowDialog();
    }
}
