using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace RENVINIX.Atlas.Api.Presentation.Commands
{
    /// <summary>
    /// A command whose sole purpose is to relay its functionality to other objects by invoking delegates. 
    /// The default return value for the CanExecute method is 'true'. 
    /// <see cref="RaiseCanExecuteChanged"/> needs to be called whenever 
    /// <see cref="CanExecute(object)"/> is expected to return a different value.
    /// </summary>
    public class DelegateCommand : ICommand
    {
        /// <summary>
        /// Null means the command is always executable unless IsEnabled overrides it.
        /// </summary>
        private readonly Func<object, bool> canExecute;
        private readonly Action<object> execute;

        /// <summary>
        /// When null, CanExecute defers to the canExecute delegate. When set, this value wins.
        /// </summary>
        private bool? isEnabled;
        /// <summary>
        /// Set while a deferred notification is queued, so repeated calls queue only one dispatcher
        /// callback.
        /// </summary>
        private bool raiseCanExecuteChangedPending;
        /// <summary>
        /// Handlers are held weakly so this command does not keep subscribers alive. The list is
        /// null whenever it holds no entries.
        /// </summary>
        private List<WeakReference> weakHandlers;

        /// <summary>
        /// Initializes a new instance of <see cref="DelegateCommand"/>.
        /// </summary>
        /// <param name="execute"></param>
        public DelegateCommand(Action execute)
            : this(execute != null ? (_) => execute() : (Action<object>)null)
        {
        }

        /// <summary>
        /// Initializes a new instance of <see cref="DelegateCommand"/>.
        /// </summary>
        /// <param name="execute"></param>
        /// <param name="canExecute"></param>
        public DelegateCommand(Action execute, Func<bool> canExecute)
            : this(execute != null ? (_) => execute() : (Action<object>)null, canExecute != null ? (_) => canExecute() : (Func<object, bool>)null)
        {
        }

        /// <summary>
        /// Initializes a new instance of <see cref="DelegateCommand"/>.
        /// </summary>
        /// <param name="execute"></param>
        /// <param name="canExecute"></param>
        public DelegateCommand(Action execute, Func<object, bool> canExecute)
            : this(execute != null ? (p) => execute() : (Action<object>)null, canExecute)
        {
        }

        /// <summary>
        /// Initializes a new instance of <see cref="DelegateCommand"/>.
        /// </summary>
        /// <param name="execute"></param>
        public DelegateCommand(Action<object> execute)
            : this(execute, (Func<object, bool>)null)
        {
        }

        /// <summary>
        /// Initializes a new instance of <see cref="DelegateCommand"/>.
        /// </summary>
        /// <param name="execute"></param>
        /// <param name="canExecute"></param>
        public DelegateCommand(Action<object> execute, Func<bool> canExecute)
            : this(execute, canExecute != null ? (_) => canExecute() : (Func<object, bool>)null)
        {
        }

        /// <summary>
        /// Initializes a new instance of <see cref="DelegateCommand"/>.
        /// </summary>
        /// <param name="execute"></param>
        /// <param name="canExecute"></param>
        public DelegateCommand(Action<object> execute, Func<object, bool> canExecute)
        {
            // Every wrapping constructor passes a null action through to here, so all of them
            // throw ArgumentNullException for a missing execute.
            this.execute = execute ?? throw new ArgumentNullException(nameof(execute));
            this.canExecute = canExecute;
        }

        /// <summary>
        /// Event raised when <see cref="RaiseCanExecuteChanged"/> gets called. 
        /// Setting this event will additionaly subscribe the handler to CommandManager.RequerySuggested. 
        /// </summary>
        /// <remarks>
        /// <para>
        /// Setting this event hands over handling to the WPF CommandManager. The CanExecute delegate
        /// will be called when WPF raises the CommandManager.RequerySuggested event. The delegate follows the
        /// same guidelines and conventions as the CommandManager event does.
        /// </para>
        /// <para>
        /// Calls to <see cref="RaiseCanExecuteChanged"/> may still occurr and will notify Commands together with
        /// the CommandManager.RequerySuggested event. 
        /// </para>
        /// </remarks>
        /// <example>
        /// <code lang="cs" title="Handling CanExecute via the CommandManager">
        /// <![CDATA[
        /// void InializeCommand()
        /// {
        ///   var command = new DelegateCommand<string>(
        ///     str => MessageBox.Show(str),
        ///     str => true );
        ///     
        ///   command.CanExecuteChanged += (sender,e) => 
        ///   {
        ///     MessageBox.Show( "This message will appear every time CommandManager.RequerySuggestedk gets raised.");
        ///   };
        /// }
        /// ]]>
        /// </code>
        /// </example>
        public event EventHandler CanExecuteChanged
        {
            add
            {
                if (weakHandlers == null)
                    weakHandlers = new List<WeakReference> { new WeakReference(value) };
                else
                    weakHandlers.Add(new WeakReference(value));

                // Also attaching to RequerySuggested means WPF's own requery passes reach the
                // handler, not just RaiseCanExecuteChanged.
                CommandManager.RequerySuggested += value;
            }

            remove
            {
                if (weakHandlers == null)
                    return;

                for (var i = weakHandlers.Count - 1; i >= 0; i--)
                {
                    // This drops every entry equal to the removed handler and any entry whose
                    // target has been collected.
                    if (!(weakHandlers[i].Target is EventHandler r) || r == value)
                        weakHandlers.RemoveAt(i);
                }

                CommandManager.RequerySuggested -= value;
            }
        }

        /// <summary>
        /// Gets or sets the value for whether the command should be enabled or not. Overrides the results of CanExecute when not null.
        /// </summary>
        public bool? IsEnabled
        {
            get => isEnabled;
            set
            {
                // Assigning the current value again raises nothing.
                if (value != isEnabled)
                {
                    isEnabled = value;
                    RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// Determines if the command can be executed.
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public bool CanExecute(object parameter)
        {
            // For example, IsEnabled false returns false even if canExecute would return true. A
            // null canExecute counts as true.
            return isEnabled == null 
                ? canExecute == null || canExecute(parameter)
                : isEnabled.GetValueOrDefault();
        }

        /// <summary>
        /// Executes the command.
        /// </summary>
        /// <param name="parameter"></param>
        public void Execute(object parameter)
        {
            // Running a disallowed command is an error here. Callers that only want to skip it
            // should use TryExecute.
            if (!CanExecute(parameter))
                throw new InvalidOperationException("The command cannot be executed because CanExecute returned false.");

            execute(parameter);
        }

        /// <summary>
        /// Determines if the command can be executed.
        /// </summary>
        /// <returns></returns>
        public bool CanExecute()
        {
            return CanExecute(null);
        }

        /// <summary>
        /// Creates a new DelegateCommand that takes no parameter and returns TReturn.
        /// </summary>
        /// <typeparam name="TReturn"></typeparam>
        /// <param name="action"></param>
        /// <returns></returns>
        public static DelegateCommand Create<TReturn>(Func<TReturn> action)
        {
            // The action's return value is discarded.
            return new DelegateCommand(() => action());
        }

        /// <summary>
        /// Executes the command.
        /// </summary>
        public void Execute()
        {
            Execute(null);
        }

        /// <summary>
        /// Notifies the handlers of <see cref="CanExecuteChanged"/> that the result of <see cref="CanExecute()"/> may have changed.
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            OnCanExecuteChanged();
        }

        /// <summary>
        /// Notifies the handlers of <see cref="CanExecuteChanged"/> later on the application dispatcher that the result of <see cref="CanExecute()"/> may have changed.
        /// If <see cref="RaiseCanExecuteChangedAsync"/> has already been called, or the caller is not on the application dispatcher, the call is ignored.
        /// </summary>
        public void RaiseCanExecuteChangedAsync()
        {
            // Only the application's dispatcher thread may queue the notification. Calls from
            // other threads and calls while one is pending return without effect.
            if (raiseCanExecuteChangedPending || Dispatcher.CurrentDispatcher != Application.Current.Dispatcher)
                return;

            // Loaded priority runs after queued data-binding and render work. Several changes in
            // one pass therefore produce a single notification once the interface has settled.
            _ = Application.Current.Dispatcher.BeginInvoke(new Action(OnCanExecuteChanged), DispatcherPriority.Loaded);
            // Setting this after queueing is safe because the callback runs on this same thread,
            // so it cannot run before this line.
            raiseCanExecuteChangedPending = true;
        }

        /// <summary>
        /// Executes the command if CanExecute returned true.
        /// </summary>
        /// <param name="parameter"></param>
        public bool TryExecute(object parameter)
        {
            // The condition is evaluated twice, here and again inside Execute. A canExecute
            // delegate with side effects will run twice.
            if (CanExecute(parameter))
            {
                Execute(parameter);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Executes the command if CanExecute returned true.
        /// </summary>
        public bool TryExecute()
        {
            return TryExecute(null);
        }

        /// <summary>
        /// Method used to raise the <see cref="CanExecuteChanged"/> event
        /// to indicate that the return value of the <see cref="CanExecute(object)"/>
        /// method has changed.
        /// </summary>
        protected virtual void OnCanExecuteChanged()
        {
            // Cleared first so a handler that calls RaiseCanExecuteChangedAsync can queue a fresh
            // notification.
            raiseCanExecuteChangedPending = false;

            // Purging can reset the list to null, which is why the null check comes after it.
            PurgeWeakHandlers();

            if (weakHandlers == null)
                return;

            // Iterating a copy lets handlers subscribe or unsubscribe while being invoked. A
            // target collected after the purge reads as null and is skipped.
            foreach (var subscription in weakHandlers.ToArray().Select((reference) => reference.Target as EventHandler))
                subscription?.Invoke(this, EventArgs.Empty);
        }

        private void PurgeWeakHandlers()
        {
            if (weakHandlers == null)
                return;

            for (var i = weakHandlers.Count - 1; i >= 0; i--)
            {
                if (!weakHandlers[i].IsAlive)
                    weakHandlers.RemoveAt(i);
            }

            // Resetting to null keeps the "no subscribers" state in one form. The next
            // subscription creates a new list.
            if (weakHandlers.Count == 0)
                weakHandlers = null;
        }

        /// <summary>
        /// A command that has been disabled.
        /// </summary>
        public static readonly DelegateCommand Disabled = new DelegateCommand(() => { }) { IsEnabled = false };

    }
}
