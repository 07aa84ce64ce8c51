using System;
using System.Windows.Input;

namespace RENNELIO.ViewModel
{
    /// <summary>
    /// Command that runs one action; it is always enabled, so CanExecuteChanged never fires.
    /// </summary>
    public class GTDelegateCommand : ICommand
    {
        private readonly Action _execute;

        public event EventHandler CanExecuteChanged { add { } remove { } }

        public GTDelegateCommand(Action execute)
        {
            // A missing action fails here at construction, not later on first use.
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            _execute.Invoke();
        }
    }
}
