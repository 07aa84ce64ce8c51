// Stand-in for ICSharpCode.AvalonEdit (not served here): the completion window of the config file
// editor, a small WPF window with a list under the caret. Typing goes on in the text area; Up and
// Down choose, Enter or Tab (or a double click) completes, Escape closes.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;

namespace ICSharpCode.AvalonEdit.CodeCompletion
{
    public interface ICompletionData
    {
        string Text { get; }

        void Complete(TextArea textArea, ISegment completionSegment, EventArgs insertionRequestEventArgs);
    }

    public class CompletionList : ListBox
    {
        private readonly ObservableCollection<ICompletionData> _completionData = new ObservableCollection<ICompletionData>();

        public CompletionList()
        {
            ItemsSource = _completionData;
            DisplayMemberPath = nameof(ICompletionData.Text);
        }

        public IList<ICompletionData> CompletionData => _completionData;
    }

    public class CompletionWindow : Window
    {
        private readonly TextArea _textArea;

        /// <summary>
        /// The completed segment starts and ends at the caret; text typed at its end widens it.
        /// </summary>
        public CompletionWindow(TextArea textArea)
        {
            _textArea = textArea;
            StartOffset = EndOffset = textArea.CaretIndex;
            CompletionList = new CompletionList { MaxHeight = 300, MinWidth = 200 };
            CompletionList.MouseDoubleClick += (sender, e) => Complete(e);
            Content = CompletionList;
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStyle = WindowStyle.ToolWindow;
            ResizeMode = ResizeMode.NoResize;
            ShowActivated = false;
            ShowInTaskbar = false;
            Owner = GetWindow(textArea);
            var caret = textArea.GetRectFromCharacterIndex(StartOffset);
            if (!caret.IsEmpty && PresentationSource.FromVisual(textArea) != null)
            {
                var position = textArea.PointToScreen(caret.BottomLeft);
                Left = position.X;
                Top = position.Y;
            }

            textArea.PreviewKeyDown += OnTextAreaKeyDown;
            textArea.TextChanged += OnTextChanged;
            textArea.SelectionChanged += OnCaretMoved;
            Closed += (sender, e) =>
            {
                textArea.PreviewKeyDown -= OnTextAreaKeyDown;
                textArea.TextChanged -= OnTextChanged;
                textArea.SelectionChanged -= OnCaretMoved;
            };
        }

        /// <summary>
        /// Closes when the caret leaves the segment.
        /// </summary>
        public bool CloseAutomatically { get; set; }

        /// <summary>
        /// Closes when the caret comes back to the segment's start.
        /// </summary>
        public bool CloseWhenCaretAtBeginning { get; set; }

        public CompletionList CompletionList { get; }

        public int EndOffset { get; set; }

        public int StartOffset { get; set; }

        protected override void OnContentRendered(EventArgs e)
        {
            base.OnContentRendered(e);
            SelectMatch();
        }

        private void Complete(EventArgs e)
        {
            if (!(CompletionList.SelectedItem is ICompletionData data))
                return;
            var segment = new TextSegment(StartOffset, EndOffset - StartOffset);
            Close();
            data.Complete(_textArea, segment, e);
        }

        private void OnCaretMoved(object sender, RoutedEventArgs e)
        {
            var caret = _textArea.CaretIndex;
            if (CloseAutomatically && (caret < StartOffset || caret > EndOffset) || CloseWhenCaretAtBeginning && caret == StartOffset)
                Close();
        }

        private void OnTextAreaKeyDown(object sender, KeyEventArgs e)
        {
            if (!IsVisible)
                return;
            switch (e.Key)
            {
                case Key.Down:
                    CompletionList.SelectedIndex = Math.Min(CompletionList.SelectedIndex + 1, CompletionList.Items.Count - 1);
                    break;
                case Key.Up:
                    CompletionList.SelectedIndex = Math.Max(CompletionList.SelectedIndex - 1, 0);
                    break;
                case Key.Enter:
                case Key.Tab:
                    Complete(e);
                    break;
                case Key.Escape:
                    Close();
                    break;
                default:
                    return;
            }

            CompletionList.ScrollIntoView(CompletionList.SelectedItem);
            e.Handled = true;
        }

        /// <summary>
        /// Keeps the segment on the text: changes before it move it, changes inside or at its end
        /// widen or narrow it.
        /// </summary>
        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            foreach (var change in e.Changes)
            {
                var delta = change.AddedLength - change.RemovedLength;
                if (change.Offset < StartOffset)
                    StartOffset += delta;
                if (change.Offset <= EndOffset)
                    EndOffset = Math.Max(StartOffset, EndOffset + delta);
            }

            SelectMatch();
        }

        /// <summary>
        /// Selects the first entry that starts with the segment's text, else the first entry.
        /// </summary>
        private void SelectMatch()
        {
            var text = _textArea.Text;
            var end = Math.Min(EndOffset, text.Length);
            var typed = StartOffset < end ? text.Substring(StartOffset, end - StartOffset) : string.Empty;
            var match = CompletionList.CompletionData.FirstOrDefault(d => d.Text.StartsWith(typed, StringComparison.OrdinalIgnoreCase));
            CompletionList.SelectedItem = match ?? CompletionList.CompletionData.FirstOrDefault();
        }
    }
}
