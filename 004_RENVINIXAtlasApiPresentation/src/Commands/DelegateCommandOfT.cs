/*
 * Adapts an execute action and an optional predicate into a typed command: the typed overloads
 * call the delegates directly, while the object overloads used by WPF map null to
 * default(TParameter) and cast any other value.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;

namespace RENVINIX.Atlas.Api.Presentation.Commands
{
    public class DelegateCommand<TParameter> : CommandBase<TParameter>, IDelegateCommand<TParameter>, ICommand
    {
        public DelegateCommand(Action<TParameter> executeDelegate, Predicate<TParameter> canExecuteDelegate = null)
        {
            this.executeDelegate = executeDelegate;
            // Without a predicate, the command is always executable.
            this.canExecuteDelegate = canExecuteDelegate ?? DefaultCanExecuteDelegate;
        }

        public override Boolean CanExecute(TParameter parameter)
        {
            return canExecuteDelegate(parameter);
        }

        public override void Execute(TParameter parameter)
        {
            executeDelegate(parameter);
        }

        public override Boolean CanExecute(Object parameter)
        {
            // WPF passes this sentinel for a detached bound item; casting it to TParameter would
            // throw, so the command reports false.
            if (Object.ReferenceEquals(parameter, BindingOperations.DisconnectedSource))
                return false;
            // Null becomes default, so an int parameter gets 0 instead of failing to unbox; a
            // non-null value of another type throws InvalidCastException.
            if (parameter == null)
                return canExecuteDelegate(default);
            else
                return canExecuteDelegate((TParameter)parameter);
        }

        public override void Execute(Object parameter)
        {
            if (parameter == null)
                executeDelegate(default);
            else
                executeDelegate((TParameter)parameter);
        }

        private static Boolean DefaultCanExecuteDelegate(TParameter parameter)
        {
            return true;
        }

        private readonly Predicate<TParameter> canExecuteDelegate;
        private readonly Action<TParameter> executeDelegate;
    }
}
