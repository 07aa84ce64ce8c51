/*
 * Parameterless ICommand that wraps an action and an optional guard; the command parameter is
 * ignored in both methods.
 */
using System;
using System.Windows.Input;

namespace Shared.ViewModel
{
    public class GTDelegateCommand : ICommand
    {
        private readonly Action _execute;
        private Func<bool> _canExecute;
        public event EventHandler CanExecuteChanged;

        public GTDelegateCommand(Action execute, Func<bool> canExecute = null)
        {
            // A null action throws here, so Execute never has to check it.
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        public bool CanExecute(object parameter)
        {
            // With no guard set, the command can always run.
            return _canExecute?.Invoke() ?? true;
        }

        public void Execute(object parameter)
        {
            // Checking the guard again protects against calls that skip the UI's CanExecute query.
            if (CanExecute(parameter))
            {
                _execute.Invoke();
            }
        }

        public void RaiseCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Swapping the guard does not raise CanExecuteChanged, so call RaiseCanExecuteChanged
        /// afterwards to make bound controls check it again.
        /// </summary>
        public void SetCanExecute(Func<bool> canExecute)
        {
            _canExecute = canExecute;
        }
    }
}
