// Stand-in for ICSharpCode.AvalonEdit: the completion window. It lists the completion data the
// caller fills in, follows the typed word from StartOffset to the caret, and on Enter, Tab or a
// double click has the chosen item complete that word; Escape or leaving the word closes it.
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;

namespace ICSharpCode.AvalonEdit.CodeCompletion
{
    public interface ICompletionData
    {
        string Text { get; }
        object Content { get; }
        object Description { get; }
        double Priority { get; }
        void Complete(TextArea textArea, ISegment completionSegment, EventArgs insertionRequestEventArgs);
    }

    public class CompletionList : Control
    {
        public CompletionList()
        {
            ListBox = new ListBox { ItemsSource = CompletionData, ItemTemplate = ContentTemplate() };
            CompletionData.CollectionChanged += (s, e) =>
            {
                if (ListBox.SelectedIndex < 0 && CompletionData.Count > 0)
                {
                    ListBox.SelectedIndex = 0;
                }
            };
        }

        public ObservableCollection<ICompletionData> CompletionData { get; } = new ObservableCollection<ICompletionData>();
        public ListBox ListBox { get; }
        public ICompletionData SelectedItem => ListBox.SelectedItem as ICompletionData;

        private static DataTemplate ContentTemplate()
        {
            var presenter = new FrameworkElementFactory(typeof(ContentPresenter));
            presenter.SetBinding(ContentPresenter.ContentProperty, new Binding(nameof(ICompletionData.Content)));
            return new DataTemplate { VisualTree = presenter };
        }
    }

    public class CompletionWindow : Window
    {
        private sealed class InputHandler : ITextAreaInputHandler
        {
            public InputHandler(TextArea textArea) => TextArea = textArea;
            public TextArea TextArea { get; }
        }

        private readonly ITextAreaInputHandler inputHandler;

        public CompletionWindow(TextArea textArea)
        {
            TextArea = textArea;
            inputHandler = new InputHandler(textArea);
            StartOffset = EndOffset = textArea.Caret.Offset;
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            ShowActivated = false;
            ShowInTaskbar = false;
            Owner = GetWindow(textArea);
            CompletionList = new CompletionList();
            CompletionItemToolTipScrollerViewer = new ScrollViewer { VerticalScrollBarVisibility = ScrollBarVisibility.Auto, MaxHeight = 120 };
            CompletionList.ListBox.SelectionChanged += (s, e) => CompletionItemToolTipScrollerViewer.Content = CompletionList.SelectedItem?.Description;
            CompletionList.ListBox.MouseDoubleClick += (s, e) => RequestInsertion(e);
            var panel = new DockPanel();
            DockPanel.SetDock(CompletionItemToolTipScrollerViewer, Dock.Bottom);
            panel.Children.Add(CompletionItemToolTipScrollerViewer);
            panel.Children.Add(CompletionList.ListBox);
            Content = panel;
        }

        public TextArea TextArea { get; }
        public CompletionList CompletionList { get; }
        public ScrollViewer CompletionItemToolTipScrollerViewer { get; }
        public int StartOffset { get; set; }
        public int EndOffset { get; set; }
        public bool CloseAutomatically { get; set; }
        public bool IsClosed { get; private set; }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            Rect caret = TextArea.GetRectFromCharacterIndex(TextArea.Caret.Offset);
            Point below = TextArea.PointToScreen(caret.IsEmpty ? new Point(0, TextArea.ActualHeight) : caret.BottomLeft);
            Left = below.X;
            Top = below.Y;
            TextArea.ActiveInputHandler = inputHandler;
            TextArea.PreviewKeyDown += TextAreaPreviewKeyDown;
            TextArea.Document.Changed += DocumentChanged;
            TextArea.SelectionChanged += CaretMoved;
            TextArea.LostKeyboardFocus += TextAreaLostFocus;
        }

        protected override void OnClosed(EventArgs e)
        {
            IsClosed = true;
            if (TextArea.ActiveInputHandler == inputHandler)
            {
                TextArea.ActiveInputHandler = TextArea.DefaultInputHandler;
            }
            TextArea.PreviewKeyDown -= TextAreaPreviewKeyDown;
            TextArea.Document.Changed -= DocumentChanged;
            TextArea.SelectionChanged -= CaretMoved;
            TextArea.LostKeyboardFocus -= TextAreaLostFocus;
            base.OnClosed(e);
        }

        private void RequestInsertion(EventArgs e)
        {
            var item = CompletionList.SelectedItem;
            Close();
            item?.Complete(TextArea, new TextSegment(StartOffset, Math.Max(0, EndOffset - StartOffset)), e);
        }

        private void TextAreaPreviewKeyDown(object sender, KeyEventArgs e)
        {
            var list = CompletionList.ListBox;
            switch (e.Key)
            {
                case Key.Up:
                case Key.Down:
                    int index = list.SelectedIndex + (e.Key == Key.Up ? -1 : 1);
                    if (index >= 0 && index < list.Items.Count)
                    {
                        list.SelectedIndex = index;
                        list.ScrollIntoView(list.SelectedItem);
                    }
                    e.Handled = true;
                    break;
                case Key.Enter:
                case Key.Tab:
                    e.Handled = true;
                    RequestInsertion(e);
                    break;
                case Key.Escape:
                    e.Handled = true;
                    Close();
                    break;
            }
        }

        /// <summary>Typing at the word's end extends it; a change before its start moves it.</summary>
        private void DocumentChanged(object sender, DocumentChangeEventArgs e)
        {
            int delta = e.InsertionLength - e.RemovalLength;
            if (e.Offset < StartOffset)
            {
                StartOffset = Math.Max(e.Offset, StartOffset + delta);
            }
            if (e.Offset <= EndOffset)
            {
                EndOffset = Math.Max(StartOffset, EndOffset + delta);
            }
        }

        private void CaretMoved(object sender, RoutedEventArgs e)
        {
            int caret = TextArea.Caret.Offset;
            if (CloseAutomatically && !IsClosed && (caret < StartOffset || caret > EndOffset))
            {
                Close();
            }
        }

        private void TextAreaLostFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (CloseAutomatically && !IsClosed && !IsKeyboardFocusWithin)
            {
                Close();
            }
        }
    }
}
