/*
 * ICommand that forwards CanExecute and Execute to settable delegates. A missing
 * CanExecuteDelegate means the command can always run, and a missing ExecuteDelegate makes Execute
 * do nothing. CanExecuteChanged is hooked to WPF's CommandManager.RequerySuggested.
 */
using System;
using System.Windows.Input;

namespace GARDENOR.Shared.DB.DTO
{
    public class GTSimpleCommand : ICommand
    {
        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        public Predicate<object> CanExecuteDelegate { get; set; }
        public Action<object> ExecuteDelegate { get; set; }

        public bool CanExecute(object parameter)
        {
            return CanExecuteDelegate?.Invoke(parameter) ?? true;
        }

        public void Execute(object parameter)
        {
            ExecuteDelegate?.Invoke(parameter);
        }
    }
}
