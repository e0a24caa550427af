/*
 * Wraps a delegate that takes a typed parameter as an ICommand for bindings. Execute runs it only
 * when CanExecute agrees, and listeners learn of a changed condition only through
 * RaiseCanExecuteChanged.
 */
using System;
using System.Windows.Input;

namespace IXVEVO.ExtensionViewModels.CommonUi
{
    /// <summary>
    /// A command that runs an action on its parameter, when its optional condition allows.
    /// </summary>
    public class BindableCommand<T> : ICommand
    {
        private readonly Action<T> _execute;
        private readonly Func<T, bool> _canExecute;

        public BindableCommand(Action<T> execute, Func<T, bool> canExecute = null)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            // The parameter is cast to T: a value of another type throws InvalidCastException, and
            // null throws when T is a value type.
            return _canExecute == null || _canExecute((T)parameter);
        }

        public void Execute(object parameter)
        {
            if (CanExecute(parameter))
            {
                _execute((T)parameter);
            }
        }

        public void RaiseCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
