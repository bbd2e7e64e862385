using System;
using System.Windows.Input;

namespace RENVINIX.Atlas.Api.Presentation.Commands
{
    /// <summary>
    /// Base for commands taking a parameter of type <typeparamref name="T"/>: typed CanExecute and
    /// Execute beside the object-based ICommand members. Can-execute changes follow WPF's requery.
    /// </summary>
    public abstract class CommandBase<T> : ICommand
    {
        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        public virtual bool CanExecute(T parameter)
        {
            return true;
        }

        public virtual bool CanExecute(object parameter)
        {
            return CanExecute((T)parameter);
        }

        public abstract void Execute(T parameter);

        public virtual void Execute(object parameter)
        {
            Execute((T)parameter);
        }
    }
}
