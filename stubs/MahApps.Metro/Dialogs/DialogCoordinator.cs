// Stand-in for MahApps.Metro (not served here): the dialog coordinator of the view models. A message
// dialog asks through WPF's MessageBox; a progress dialog is a small WPF window.
using System;
using System.Threading.Tasks;
using System.Windows;

namespace MahApps.Metro.Controls.Dialogs
{
    public interface IDialogCoordinator
    {
        Task<MessageDialogResult> ShowMessageAsync(object context, string title, string message,
            MessageDialogStyle style = MessageDialogStyle.Affirmative, MetroDialogSettings settings = null);

        Task<ProgressDialogController> ShowProgressAsync(object context, string title, string message,
            bool isCancelable = false, MetroDialogSettings settings = null);
    }

    /// <summary>
    /// Shows the dialogs of any view model over the application's main window.
    /// </summary>
    public class DialogCoordinator : IDialogCoordinator
    {
        public Task<MessageDialogResult> ShowMessageAsync(object context, string title, string message,
            MessageDialogStyle style = MessageDialogStyle.Affirmative, MetroDialogSettings settings = null)
        {
            return Task.FromResult(OnUiThread(() => DialogManager.Ask(Application.Current?.MainWindow, title, message, style)));
        }

        public Task<ProgressDialogController> ShowProgressAsync(object context, string title, string message,
            bool isCancelable = false, MetroDialogSettings settings = null)
        {
            return Task.FromResult(OnUiThread(() => new ProgressDialogController(Application.Current?.MainWindow, title, message)));
        }

        internal static T OnUiThread<T>(Func<T> show)
        {
            var dispatcher = Application.Current?.Dispatcher;
            return dispatcher == null ? show() : dispatcher.Invoke(show);
        }
    }
}
