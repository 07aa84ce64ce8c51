// Stand-in for MahApps.Metro (not served here): the progress dialog, a small WPF window with the
// message and a progress bar (0 to 1). Its methods may be called from any thread; they are queued
// on the window's thread in the order of the calls.
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace MahApps.Metro.Controls.Dialogs
{
    public class ProgressDialogController
    {
        private readonly ProgressBar _bar = new ProgressBar { Minimum = 0, Maximum = 1, Height = 16, Width = 320 };
        private readonly TextBlock _message = new TextBlock { TextWrapping = TextWrapping.Wrap, Width = 320 };
        private readonly Window _window;

        internal ProgressDialogController(Window owner, string title, string message)
        {
            _message.Text = message;
            var panel = new StackPanel { Margin = new Thickness(12) };
            panel.Children.Add(_message);
            panel.Children.Add(_bar);
            _window = new Window
            {
                Title = title,
                Content = panel,
                SizeToContent = SizeToContent.WidthAndHeight,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false,
                WindowStartupLocation = owner != null && owner.IsVisible ? WindowStartupLocation.CenterOwner : WindowStartupLocation.CenterScreen
            };
            if (owner != null && owner.IsVisible)
                _window.Owner = owner;
            _window.Closed += (sender, e) => IsOpen = false;
            _window.Show();
            IsOpen = true;
        }

        public bool IsOpen { get; private set; }

        public Task CloseAsync()
        {
            return Run(() => _window.Close());
        }

        public void SetIndeterminate()
        {
            Run(() => _bar.IsIndeterminate = true);
        }

        public void SetMessage(string message)
        {
            Run(() => _message.Text = message);
        }

        public void SetProgress(double value)
        {
            Run(() =>
            {
                _bar.IsIndeterminate = false;
                _bar.Value = value;
            });
        }

        public void SetTitle(string title)
        {
            Run(() => _window.Title = title);
        }

        private Task Run(Action action)
        {
            return _window.Dispatcher.InvokeAsync(action).Task;
        }
    }
}
