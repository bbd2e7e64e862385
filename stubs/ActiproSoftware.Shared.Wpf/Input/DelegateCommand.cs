// Stands in for the ActiproSoftware.Windows.Input namespace (WPF control suite, shared part): plain stand-in.
using System;
using System.Windows.Input;

namespace ActiproSoftware.Windows.Input
{
    /// <summary>
    /// A command that runs a delegate, with an optional can-execute test. Can-execute is
    /// re-queried whenever WPF re-queries commands.
    /// </summary>
    public class DelegateCommand<T> : ICommand
    {
        private readonly Action<T> executeAction;
        private readonly Func<T, bool> canExecuteFunc;

        public DelegateCommand(Action<T> executeAction)
            : this(executeAction, null)
        {
        }

        public DelegateCommand(Action<T> executeAction, Func<T, bool> canExecuteFunc)
        {
            this.executeAction = executeAction ?? throw new ArgumentNullException(nameof(executeAction));
            this.canExecuteFunc = canExecuteFunc;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return this.canExecuteFunc == null || this.canExecuteFunc(Cast(parameter));
        }

        public void Execute(object parameter)
        {
            this.executeAction(Cast(parameter));
        }

        private static T Cast(object parameter)
        {
            return parameter is T typed ? typed : default(T);
        }
    }
}
