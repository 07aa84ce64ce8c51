// Stand-in for MahApps.Metro (not served here): the dialogs shown on a MetroWindow. A message dialog
// asks through WPF's MessageBox and returns the result of the button pressed.
using System.Threading.Tasks;
using System.Windows;

namespace MahApps.Metro.Controls.Dialogs
{
    public static partial class DialogManager
    {
        public static Task<MessageDialogResult> ShowMessageAsync(this MetroWindow window, string title, string message,
            MessageDialogStyle style = MessageDialogStyle.Affirmative, MetroDialogSettings settings = null)
        {
            return Task.FromResult(DialogCoordinator.OnUiThread(() => Ask(window, title, message, style)));
        }

        /// <summary>
        /// Affirmative is OK (or Yes), Negative is Cancel (or No), the auxiliary button is Cancel of
        /// Yes/No/Cancel.
        /// </summary>
        internal static MessageDialogResult Ask(Window owner, string title, string message, MessageDialogStyle style)
        {
            var buttons = style == MessageDialogStyle.Affirmative ? MessageBoxButton.OK
                : style == MessageDialogStyle.AffirmativeAndNegative ? MessageBoxButton.OKCancel
                : MessageBoxButton.YesNoCancel;
            var answer = owner != null && owner.IsVisible
                ? MessageBox.Show(owner, message, title, buttons)
                : MessageBox.Show(message, title, buttons);
            switch (answer)
            {
                case MessageBoxResult.OK:
                case MessageBoxResult.Yes:
                    return MessageDialogResult.Affirmative;
                case MessageBoxResult.Cancel when style == MessageDialogStyle.AffirmativeAndNegativeAndSingleAuxiliary:
                    return MessageDialogResult.FirstAuxiliary;
                default:
                    return MessageDialogResult.Negative;
            }
        }
    }
}
