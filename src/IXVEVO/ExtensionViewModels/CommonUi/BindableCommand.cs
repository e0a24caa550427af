/*
 * Wraps a parameterless delegate as an ICommand. The binding's parameter is ignored, Execute does
 * nothing when the condition returns false, and CanExecuteChanged fires only when
 * RaiseCanExecuteChanged is called.
 */
using System;
using System.Windows.Input;

namespace IXVEVO.ExtensionViewModels.CommonUi
{
    /// <summary>
    /// A command that runs an action, when its optional condition allows.
    /// </summary>
    public class BindableCommand : ICommand
    {
        private readonly Action _execute;
        private readonly Func<bool> _canExecute;

        public BindableCommand(Action execute, Func<bool> canExecute = null)
        {
            // A null action is refused here, so Execute never has to check it; with no condition
            // the command can always run.
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter = null)
        {
            return _canExecute == null || _canExecute();
        }

        public void Execute(object parameter = null)
        {
            if (CanExecute(parameter))
            {
                _execute();
            }
        }

        public void RaiseCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
