/*
 * Implements WPF's ICommand over caller-supplied delegates, with an optional IsEnabled switch that
 * takes precedence over the can-execute delegate. Each public constructor leads to the
 * (Action<object>, Func<object, bool>) constructor. Parameterless delegates are wrapped on the way
 * so they ignore the command parameter. Each CanExecuteChanged subscriber is stored as a weak
 * reference and also added to CommandManager.RequerySuggested, so a handler can be called by
 * RaiseCanExecuteChanged as well as by WPF's own requery. Execute checks CanExecute first and
 * throws when it is false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace RENVINIX.Atlas.Client.Presentation.Commands
{
    public class DelegateCommand : ICommand
    {
        /// <summary>
        /// Shared instance whose IsEnabled is false, so CanExecute returns false for any parameter
        /// and Execute throws; the no-op action is there because the final constructor rejects a
        /// null execute.
        /// </summary>
        public static readonly DelegateCommand Disabled = new DelegateCommand((Action)NoOp)
        {
            IsEnabled = false
        };

        private readonly Func<object, bool> canExecute;

        private readonly Action<object> execute;

        /// <summary>
        /// Tri-state switch: null defers to canExecute, while true or false overrides it, e.g.
        /// false makes CanExecute return false even when canExecute would return true.
        /// </summary>
        private bool? isEnabled;

        /// <summary>
        /// Created on the first subscription and set back to null by PurgeWeakHandlers once no
        /// entries remain, so add recreates it.
        /// </summary>
        private List<WeakReference> weakHandlers;

        public bool? IsEnabled
        {
            get
            {
                return isEnabled;
            }
            set
            {
                // Raising only on an actual change means assigning the same value again sends no
                // notification.
                if (value != isEnabled)
                {
                    isEnabled = value;
                    RaiseCanExecuteChanged();
                }
            }
        }

        public event EventHandler CanExecuteChanged
        {
            add
            {
                if (weakHandlers == null)
                {
                    weakHandlers = new List<WeakReference> { new WeakReference(value) };
                }
                else
                {
                    weakHandlers.Add(new WeakReference(value));
                }

                CommandManager.RequerySuggested += value;
            }
            remove
            {
                if (weakHandlers != null)
                {
                    // Walks backwards so RemoveAt does not shift entries not yet visited. Entries
                    // equal to the removed handler are dropped, and so are entries whose target is
                    // no longer alive.
                    for (int index = weakHandlers.Count - 1; index >= 0; index--)
                    {
                        if (!(weakHandlers[index].Target is EventHandler eventHandler) || eventHandler == value)
                        {
                            weakHandlers.RemoveAt(index);
                        }
                    }
                }

                CommandManager.RequerySuggested -= value;
            }
        }

        /// <summary>
        /// Leaves execute and canExecute null, for derived types that override Execute and
        /// CanExecute themselves.
        /// </summary>
        protected DelegateCommand()
        {
        }

        public DelegateCommand(Action execute)
            : this((execute != null) ? new Action<object>(delegate {
                execute();
            }) : null, (Func<object, bool>)null)
        {
        }

        public DelegateCommand(Action execute, Func<bool> canExecute)
            : this((execute != null) ? new Action<object>(delegate {
                execute();
            }) : null, (canExecute != null) ? new Func<object, bool>(delegate {
                return canExecute();
            }) : null)
        {
        }

        public DelegateCommand(Action execute, Func<object, bool> canExecute)
            : this((execute != null) ? new Action<object>(delegate {
                execute();
            }) : null, canExecute)
        {
        }

        public DelegateCommand(Action<object> execute)
            : this(execute, (Func<object, bool>)null)
        {
        }

        public DelegateCommand(Action<object> execute, Func<bool> canExecute)
            : this(execute, (canExecute != null) ? new Func<object, bool>(delegate {
                return canExecute();
            }) : null)
        {
        }

        public DelegateCommand(Action<object> execute, Func<object, bool> canExecute)
        {
            this.execute = execute ?? throw new ArgumentNullException("execute");
            this.canExecute = canExecute;
        }

        public virtual bool CanExecute(object parameter)
        {
            // Precedence is an explicit IsEnabled first, then canExecute's answer for this
            // parameter; with neither set the command is enabled.
            return isEnabled ?? (canExecute?.Invoke(parameter) ?? true);
        }

        public virtual void Execute(object parameter)
        {
            if (!CanExecute(parameter))
            {
                throw new InvalidOperationException("The command cannot be executed because CanExecute returned false.");
            }

            execute?.Invoke(parameter);
        }

        public bool CanExecute()
        {
            return CanExecute(null);
        }

        public void Execute()
        {
            Execute(null);
        }

        public void RaiseCanExecuteChanged()
        {
            OnCanExecuteChanged();
        }

        protected virtual void OnCanExecuteChanged()
        {
            // Dead references are purged first, so the list is trimmed, or set to null, before any
            // handler runs.
            PurgeWeakHandlers();
            if (weakHandlers != null)
            {
                // Copied to an array so a handler that subscribes or unsubscribes during the call
                // cannot change the list being enumerated. A target can still be collected after
                // the purge, hence the null-conditional invoke.
                var array = weakHandlers.ToArray();
                foreach (EventHandler item in array.Select((WeakReference reference) => reference.Target as EventHandler))
                {
                    item?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        private static void NoOp()
        {
        }

        private void PurgeWeakHandlers()
        {
            if (weakHandlers != null)
            {
                for (int index = weakHandlers.Count - 1; index >= 0; index--)
                {
                    if (!weakHandlers[index].IsAlive)
                    {
                        weakHandlers.RemoveAt(index);
                    }
                }

                if (weakHandlers.Count == 0)
                {
                    weakHandlers = null;
                }
            }
        }
    }
}
