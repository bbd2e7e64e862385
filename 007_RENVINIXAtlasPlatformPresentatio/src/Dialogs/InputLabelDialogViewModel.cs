/*
 * View model for a text input dialog. Initialise seeds the editable Value through the base class's
 * SetProperty. The OK command receives the owning window as its parameter and passes it with an OK
 * result to CloseWithResult.
 */
using System.Windows.Input;
using RENVINIX.Atlas.Api.Presentation.Commands;
using RENVINIX.Atlas.Api.Presentation.Dialogs;
using RENVINIX.Atlas.Api.Presentation.Windows;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Dialogs;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Dialogs
{
  internal sealed class InputLabelDialogViewModel : MessageDialogViewModelBase, IInputLabelDialogViewModel
  {
    public InputLabelDialogViewModel()
    {
      OkButtonCommand = new DelegateCommand<IWindow>(ExecuteOkButtonCommand);
    }

    public ICommand OkButtonCommand { get; }

    #region Value

    private string value;

    public string Value
    {
      get { return value; }
      set { SetProperty(ref this.value, value, nameof(Value)); }
    }

    #endregion

    /// <summary>
    /// Call before showing the dialog so the field starts with defaultValue; a null default is
    /// stored as is.
    /// </summary>
    public void Initialise(string defaultValue)
    {
      Value = defaultValue;
    }

    /// <summary>
    /// Value is not checked here, so any text, including empty, closes the dialog.
    /// </summary>
    private void ExecuteOkButtonCommand(IWindow owner)
    {
      CloseWithResult(owner, DialogResult.OK);
    }
  }
}
