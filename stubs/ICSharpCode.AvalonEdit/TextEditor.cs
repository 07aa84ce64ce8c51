// Stand-in for ICSharpCode.AvalonEdit (not served here): the text editor of the config file editor.
// The editing surface (TextArea) is a WPF TextBox; the document reads and edits its text. Line
// numbers and highlighting are kept as settings and not drawn.
using System;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;
using ICSharpCode.AvalonEdit.Highlighting;

[assembly: XmlnsDefinition("http://icsharpcode.net/sharpdevelop/avalonedit", "ICSharpCode.AvalonEdit")]

namespace ICSharpCode.AvalonEdit
{
    public class TextEditor : ContentControl
    {
        public static readonly DependencyProperty ShowLineNumbersProperty =
            DependencyProperty.Register(nameof(ShowLineNumbers), typeof(bool), typeof(TextEditor));

        public TextEditor()
        {
            TextArea = new TextArea();
            Content = TextArea;
            Focusable = false;
        }

        public TextDocument Document => TextArea.Document;

        public bool ShowLineNumbers
        {
            get => (bool) GetValue(ShowLineNumbersProperty);
            set => SetValue(ShowLineNumbersProperty, value);
        }

        public IHighlightingDefinition SyntaxHighlighting { get; set; }

        public string Text
        {
            get => Document.Text;
            set => Document.Text = value;
        }

        public TextArea TextArea { get; }

        /// <summary>
        /// Reads the whole stream as the new text (UTF-8 unless a byte order mark says otherwise)
        /// and closes it.
        /// </summary>
        public void Load(Stream stream)
        {
            using (var reader = new StreamReader(stream, Encoding.UTF8, true))
                Text = reader.ReadToEnd();
        }
    }
}

namespace ICSharpCode.AvalonEdit.Editing
{
    /// <summary>
    /// The editing surface. TextEntered follows each text input, after the text is in the document.
    /// </summary>
    public class TextArea : TextBox
    {
        public TextArea()
        {
            AcceptsReturn = true;
            AcceptsTab = true;
            HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            FontFamily = new FontFamily("Consolas, Courier New");
            Document = new TextDocument(this);
            AddHandler(TextInputEvent, new TextCompositionEventHandler((sender, e) => TextEntered?.Invoke(this, e)), true);
        }

        public TextDocument Document { get; }

        public event TextCompositionEventHandler TextEntered;
    }
}

namespace ICSharpCode.AvalonEdit.Document
{
    public interface ISegment
    {
        int Length { get; }

        int Offset { get; }
    }

    public class DocumentChangeEventArgs : EventArgs
    {
    }

    /// <summary>
    /// The text of a text area. Changed follows every change of it.
    /// </summary>
    public class TextDocument
    {
        private readonly TextBox _textBox;

        internal TextDocument(TextBox textBox)
        {
            _textBox = textBox;
            _textBox.TextChanged += (sender, e) => Changed?.Invoke(this, new DocumentChangeEventArgs());
        }

        public string Text
        {
            get => _textBox.Text;
            set => _textBox.Text = value;
        }

        public event EventHandler<DocumentChangeEventArgs> Changed;

        /// <summary>
        /// Replaces length characters at offset by text and puts the caret after it.
        /// </summary>
        public void Replace(int offset, int length, string text)
        {
            _textBox.Select(offset, length);
            _textBox.SelectedText = text;
            _textBox.CaretIndex = offset + text.Length;
        }
    }

    internal sealed class TextSegment : ISegment
    {
        public TextSegment(int offset, int length)
        {
            Offset = offset;
            Length = length;
        }

        public int Length { get; }

        public int Offset { get; }
    }
}
