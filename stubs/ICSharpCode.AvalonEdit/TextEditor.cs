// Stand-in for ICSharpCode.AvalonEdit: the text editor control, a frame around one TextArea (a
// TextBox kept in step with its TextDocument). Highlighting definitions are kept but not drawn.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;
using ICSharpCode.AvalonEdit.Highlighting;

namespace ICSharpCode.AvalonEdit
{
    public class TextEditorOptions
    {
        public bool CutCopyWholeLine { get; set; }
        public bool ShowSpaces { get; set; }
    }

    /// <summary>A position in the text: its line and column.</summary>
    public struct TextViewPosition
    {
        public TextViewPosition(TextLocation location)
        {
            Location = location;
        }

        public TextLocation Location { get; }
        public int Line => Location.Line;
    }

    public class TextEditor : ContentControl
    {
        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register(
            nameof(IsReadOnly), typeof(bool), typeof(TextEditor),
            new PropertyMetadata(false, (d, e) => ((TextEditor)d).TextArea.IsReadOnly = (bool)e.NewValue));

        private readonly DispatcherTimer hoverTimer;
        private bool hovering;

        public TextEditor()
        {
            TextArea = new TextArea { BorderThickness = new Thickness(0), CharacterCasing = CharacterCasing.Upper };
            TextArea.SetBinding(BackgroundProperty, new Binding(nameof(Background)) { Source = this });
            TextArea.SetBinding(ForegroundProperty, new Binding(nameof(Foreground)) { Source = this });
            TextArea.Document.Changed += (s, e) => TextChanged?.Invoke(this, EventArgs.Empty);
            Content = TextArea;
            hoverTimer = new DispatcherTimer { Interval = SystemParameters.MouseHoverTime };
            hoverTimer.Tick += (s, e) =>
            {
                hoverTimer.Stop();
                hovering = true;
                MouseHover?.Invoke(this, new MouseEventArgs(Mouse.PrimaryDevice, Environment.TickCount));
            };
        }

        public event EventHandler TextChanged;
        public event MouseEventHandler MouseHover;
        public event MouseEventHandler MouseHoverStopped;

        public TextArea TextArea { get; }
        public TextDocument Document => TextArea.Document;
        public TextEditorOptions Options { get; set; } = new TextEditorOptions();
        public IHighlightingDefinition SyntaxHighlighting { get; set; }
        public bool ShowLineNumbers { get; set; }

        public string Text
        {
            get => Document.Text;
            set => Document.Text = value;
        }

        public bool IsReadOnly
        {
            get => (bool)GetValue(IsReadOnlyProperty);
            set => SetValue(IsReadOnlyProperty, value);
        }

        /// <summary>Typed letters are entered in upper case unless this is turned off.</summary>
        public bool IsUpper
        {
            get => TextArea.CharacterCasing == CharacterCasing.Upper;
            set => TextArea.CharacterCasing = value ? CharacterCasing.Upper : CharacterCasing.Normal;
        }

        public bool WordWrap
        {
            get => TextArea.TextWrapping == TextWrapping.Wrap;
            set => TextArea.TextWrapping = value ? TextWrapping.Wrap : TextWrapping.NoWrap;
        }

        public int SelectionStart
        {
            get => TextArea.SelectionStart;
            set => TextArea.SelectionStart = value;
        }

        public double VerticalOffset => TextArea.VerticalOffset;

        public TextViewPosition? GetPositionFromPoint(Point point)
        {
            int offset = TextArea.GetCharacterIndexFromPoint(TranslatePoint(point, TextArea), false);
            return offset < 0 ? (TextViewPosition?)null : new TextViewPosition(Document.GetLocation(offset));
        }

        /// <summary>Marks a line (1-based) by selecting it and scrolling it into view; a line below 1 clears the mark.</summary>
        public void highlight_line_background(int line)
        {
            if (line < 1 || line > TextArea.LineCount)
            {
                TextArea.SelectionLength = 0;
                return;
            }
            int start = TextArea.GetCharacterIndexFromLineIndex(line - 1);
            TextArea.Select(start, TextArea.GetLineLength(line - 1));
            TextArea.ScrollToLine(line - 1);
        }

        public void HighLightErrLine(int line) => highlight_line_background(line);

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (hovering)
            {
                hovering = false;
                MouseHoverStopped?.Invoke(this, e);
            }
            hoverTimer.Stop();
            hoverTimer.Start();
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            hoverTimer.Stop();
            if (hovering)
            {
                hovering = false;
                MouseHoverStopped?.Invoke(this, e);
            }
        }
    }
}
