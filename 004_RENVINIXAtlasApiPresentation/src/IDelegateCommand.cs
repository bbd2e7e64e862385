/*
 * A command whose CanExecute and Execute also take a strongly typed parameter.
 */
using System.Windows.Input;

namespace RENVINIX.Atlas.Api.Presentation
{
    public interface IDelegateCommand<in TParameter> : ICommand
    {
        bool CanExecute(TParameter parameter);
        void Execute(TParameter parameter);
    }
}
