// Stand-in for ICSharpCode.AvalonEdit: the editing area, a TextBox kept in step with its
// TextDocument. Typed, pasted and deleted text reaches the document as one replacement; changes
// made to the document show in the box with the caret kept in place.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Rendering;

namespace ICSharpCode.AvalonEdit.Editing
{
    /// <summary>Who receives the keyboard: the area itself, or an open completion window.</summary>
    public interface ITextAreaInputHandler
    {
        TextArea TextArea { get; }
    }

    internal sealed class DefaultInputHandler : ITextAreaInputHandler
    {
        public DefaultInputHandler(TextArea textArea) => TextArea = textArea;
        public TextArea TextArea { get; }
    }

    public sealed class Caret
    {
        private readonly TextArea textArea;

        internal Caret(TextArea textArea) => this.textArea = textArea;

        public int Offset
        {
            get => textArea.CaretIndex;
            set => textArea.CaretIndex = Math.Max(0, Math.Min(value, textArea.Document.TextLength));
        }
    }

    public class TextArea : TextBox
    {
        private TextDocument document;
        private bool updatingBox;

        public TextArea()
        {
            AcceptsReturn = true;
            AcceptsTab = true;
            Caret = new Caret(this);
            TextView = new TextView(this);
            DefaultInputHandler = new DefaultInputHandler(this);
            ActiveInputHandler = DefaultInputHandler;
            Document = new TextDocument();
            // Instance handlers run after the box has taken the typed text in.
            AddHandler(TextInputEvent, new TextCompositionEventHandler((s, e) => TextEntered?.Invoke(this, e)), true);
        }

        public event TextCompositionEventHandler TextEntering;
        public event TextCompositionEventHandler TextEntered;

        public Caret Caret { get; }
        public TextView TextView { get; }
        public ITextAreaInputHandler DefaultInputHandler { get; }
        public ITextAreaInputHandler ActiveInputHandler { get; set; }

        public TextDocument Document
        {
            get => document;
            set
            {
                if (document != null)
                {
                    document.Changed -= DocumentChanged;
                }
                document = value ?? new TextDocument();
                document.Changed += DocumentChanged;
                ShowDocument(0);
            }
        }

        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            TextEntering?.Invoke(this, e);
            base.OnPreviewTextInput(e);
        }

        /// <summary>Hands what the user changed in the box to the document, as one replacement.</summary>
        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            if (!updatingBox)
            {
                string before = document.Text, after = Text;
                int start = 0;
                while (start < before.Length && start < after.Length && before[start] == after[start])
                {
                    start++;
                }
                int end = 0;
                while (end < before.Length - start && end < after.Length - start
                       && before[before.Length - 1 - end] == after[after.Length - 1 - end])
                {
                    end++;
                }
                updatingBox = true;
                try
                {
                    document.Replace(start, before.Length - start - end, after.Substring(start, after.Length - start - end));
                }
                finally
                {
                    updatingBox = false;
                }
            }
            base.OnTextChanged(e);
        }

        private void DocumentChanged(object sender, DocumentChangeEventArgs e)
        {
            if (updatingBox)
            {
                return;
            }
            int caret = CaretIndex;
            if (caret >= e.Offset + e.RemovalLength)
            {
                caret += e.InsertionLength - e.RemovalLength;
            }
            else if (caret > e.Offset)
            {
                caret = e.Offset + e.InsertionLength;
            }
            ShowDocument(caret);
        }

        private void ShowDocument(int caret)
        {
            updatingBox = true;
            try
            {
                Text = document.Text;
                CaretIndex = Math.Min(caret, Text.Length);
            }
            finally
            {
                updatingBox = false;
            }
        }
    }
}

namespace ICSharpCode.AvalonEdit.Rendering
{
    public enum VisualYPosition { LineTop, LineBottom }

    /// <summary>Where text stands on screen, measured on the editing box.</summary>
    public sealed class TextView
    {
        private readonly Editing.TextArea textArea;

        internal TextView(Editing.TextArea textArea) => this.textArea = textArea;

        public double DefaultLineHeight => textArea.FontFamily.LineSpacing * textArea.FontSize;

        public Point GetVisualPosition(TextViewPosition position, VisualYPosition yPositionMode)
        {
            int offset = textArea.Document.GetOffset(position.Location);
            Rect rect = textArea.GetRectFromCharacterIndex(offset);
            if (rect.IsEmpty)
            {
                return new Point(0, yPositionMode == VisualYPosition.LineBottom ? DefaultLineHeight * position.Line : DefaultLineHeight * (position.Line - 1));
            }
            return new Point(rect.X, yPositionMode == VisualYPosition.LineBottom ? rect.Bottom : rect.Top);
        }
    }
}
