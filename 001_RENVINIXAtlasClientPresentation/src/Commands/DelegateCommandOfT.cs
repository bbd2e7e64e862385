/*
 * Typed command that overrides CanExecute and Execute to cast the object parameter to TParameter,
 * mapping null to default(TParameter), and leaves the base delegates unset through the protected
 * constructor.
 */
using System;
using System.Windows.Data;

namespace RENVINIX.Atlas.Client.Presentation.Commands
{
    public class DelegateCommand<TParameter> : DelegateCommand
    {
        private readonly Predicate<TParameter> canExecuteDelegate;

        private readonly Action<TParameter> executeDelegate;

        public DelegateCommand(Action<TParameter> executeDelegate, Predicate<TParameter> canExecuteDelegate = null)
        {
            this.executeDelegate = executeDelegate;
            this.canExecuteDelegate = canExecuteDelegate;
        }

        public override bool CanExecute(object parameter)
        {
            // WPF passes DisconnectedSource as the parameter when a bound item's container has
            // been disconnected; returning false here means it is never cast to TParameter.
            if (parameter == BindingOperations.DisconnectedSource)
            {
                return false;
            }

            return canExecuteDelegate?.Invoke(parameter != null ? (TParameter)parameter : default(TParameter)) ?? true;
        }

        public override void Execute(object parameter)
        {
            // Runs without calling CanExecute first; a non-null parameter of another type throws
            // InvalidCastException at the cast.
            executeDelegate?.Invoke(parameter != null ? (TParameter)parameter : default(TParameter));
        }
    }
}
