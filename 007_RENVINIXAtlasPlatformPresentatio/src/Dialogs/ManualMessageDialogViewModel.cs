/*
 * View model for a message dialog that shows a question icon, an action button with a settable
 * caption and a close button. Each button command first runs its own optional callback, then hands
 * the window it was given to CloseWithResult with an OK result. Both buttons produce the same
 * result, so only the callbacks tell which one was pressed.
 */
using System;
using System.Windows.Input;
using RENVINIX.Atlas.Api.Presentation.Commands;
using RENVINIX.Atlas.Api.Presentation.Dialogs;
using RENVINIX.Atlas.Api.Presentation.Windows;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Dialogs;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Dialogs
{
  internal class ManualMessageDialogViewModel : MessageDialogViewModelBase, IManualMessageDialogViewModel
  {
    private const string QuestionIconSource = "pack://application:,,,/RENVINIX.Atlas.Platform.Presentation.Wpf;component/Resources/question.ico";
    private bool showCancelButton;

    public ManualMessageDialogViewModel()
    {
      ImageSource = QuestionIconSource;
      CloseButtonCommand = new DelegateCommand<IWindow>(ExecuteCloseButtonCommand);
      ActionButtonCommand = new DelegateCommand<IWindow>(ExecuteActionButtonCommand);
    }

    public Action ActionButtonAction { get; set; }

    public ICommand ActionButtonCommand { get; }

    public string ActionButtonName { get; set; }

    public ICommand CloseButtonCommand { get; }

    public Action ClosedButtonAction { get; set; }

    public bool ShowCancelButton
    {
      get
      {
        return showCancelButton;
      }
      set
      {
        // Returning early on an unchanged value means a change notification is sent only on a real
        // change.
        if (showCancelButton == value) return;

        showCancelButton = value;
        NotifyPropertyChanged(nameof(ShowCancelButton));
      }
    }

    private void ExecuteActionButtonCommand(IWindow window)
    {
      // With no callback assigned, the button still closes the dialog.
      ActionButtonAction?.Invoke();
      CloseWithResult(window, DialogResult.OK);
    }

    private void ExecuteCloseButtonCommand(IWindow window)
    {
      ClosedButtonAction?.Invoke();
      CloseWithResult(window, DialogResult.OK);
    }
  }
}
