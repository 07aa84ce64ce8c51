using GalaSoft.MvvmLight.Messaging;
using RENNELIO.Messages;
using MahApps.Metro.Controls.Dialogs;

namespace RENNELIO.ViewModel
{
    /// <summary>
    /// Demo page: one button cycles through three commands, each opening a question dialog and
    /// swapping in the next command when it is closed.
    /// </summary>
    internal class GTButtonPageViewModel : GTBindableBaseNoValidation
    {
        private readonly GTDelegateCommand _command2;

        private readonly GTDelegateCommand _command3;

        /// <summary>
        ///     Der Button startet beim ersten mal mit Command1.
        ///     Wurde der Dialog mit OK beendet wird der Command2 und Commandtext ausgetauscht
        ///     Beim zweiten mal wird Command2 ausgeführt und der Command3 geladen
        ///     Nach diesem wird wieder Command1 gestartet.
        /// </summary>
        private readonly GTDelegateCommand _command1;

        // privat property only be used locally in ViewModel
        private GTDelegateCommand _clickCommand;

        // can set Visibility of button
        private bool _commandActivate;

        // setter and getter has to react together 
        private string _clickCommandText;

        private string _pageName;

        /// <summary>
        ///     Konstruktor
        /// </summary>
        public GTButtonPageViewModel()
        {
            // create command
            _command1 = new GTDelegateCommand(ShowMessage1);
            // All three commands are created once and then reused, so switching only replaces the
            // reference bound to the button.
            _command2 = new GTDelegateCommand(ShowMessage2);
            _command3 = new GTDelegateCommand(ShowMessage3);

            ClickCommandText = "Click Command 1";
            PageName = "GTStartPage - ButtonPageViewModel";

            // The text is set before the command so the button never shows a label that does not
            // match its command.
            ClickCommand = _command1;
        }

        /// <summary>
        ///     Getter and Setter when Command clicked
        /// </summary>
        public GTDelegateCommand ClickCommand
        {
            get => _clickCommand;

            set => SetProperty(ref _clickCommand, value);
        }

        /// <summary>
        ///     Getter and setter if command activated so button is visible
        /// </summary>
        public bool CommandActivate
        {
            get => _commandActivate;

            set => SetProperty(ref _commandActivate, value);
        }

        /// <summary>
        ///     Getter and setter of button legend
        /// </summary>
        public string ClickCommandText
        {
            get => _clickCommandText;

            set => SetProperty(ref _clickCommandText, value);
        }

        /// <summary>
        ///     Getter and setter for page name
        /// </summary>
        public string PageName
        {
            get => _pageName;

            set => SetProperty(ref _pageName, value);
        }

        /// <summary>
        ///     Task for show message
        /// </summary>
        private void ShowMessage1()
        {
            Messenger.Default.Send(new GTAskUserMessage("Command 1", "Ich stamme aus dem ButtonPageViewModel", MessageDialogStyle.Affirmative, ChangeCommand1));
        }

        /// <summary>
        ///     Task for show message
        /// </summary>
        private void ShowMessage2()
        {
            Messenger.Default.Send(new GTAskUserMessage("Command 2", "Ich stamme aus dem ButtonPageViewModel", MessageDialogStyle.Affirmative, ChangeCommand2));
        }

        /// <summary>
        ///     Task for show message
        /// </summary>
        private void ShowMessage3()
        {
            Messenger.Default.Send(new GTAskUserMessage("Command 3", "Ich stamme aus dem ButtonPageViewModel", MessageDialogStyle.Affirmative, ChangeCommand3));
        }

        /// <summary>
        ///     Method for change command 2 after dialog has been closed
        /// </summary>
        private void ChangeCommand1(MessageDialogResult obj)
        {
            // The result is ignored, so any way of closing the dialog advances the cycle.
            ClickCommand = _command2;
            ClickCommandText = "Click Command 2";
        }

        /// <summary>
        ///     Method for change command 3 after dialog has been closed
        /// </summary>
        private void ChangeCommand2(MessageDialogResult obj)
        {
            ClickCommand = _command3;
            ClickCommandText = "Click Command 3";
        }

        /// <summary>
        ///     Method for change command 1 after dialog has been closed
        /// </summary>
        private void ChangeCommand3(MessageDialogResult obj)
        {
            // Command 3 hands back to command 1, closing the loop 1 → 2 → 3 → 1.
            ClickCommand = _command1;
            ClickCommandText = "Click Command 1";
        }

        protected override void ChangeSetting(string propertyName)
        {
        }
    }
}
