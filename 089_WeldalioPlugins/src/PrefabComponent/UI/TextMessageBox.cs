using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using PrefabComponent.ViewModel;

namespace PrefabComponent.UI
{
    /// <summary>
    /// A box of wrapped text drawn from its DataContext, a TextMessageBoxViewModel: the content with
    /// its keywords in bold, on the background and in the style the view model names.
    /// </summary>
    public class TextMessageBox : UserControl
    {
        private readonly Border _border = new Border();
        private readonly TextBlock _text = new TextBlock { TextWrapping = TextWrapping.Wrap };
        private TextMessageBoxViewModel _model;

        public TextMessageBox()
        {
            _border.Child = _text;
            Content = _border;
            DataContextChanged += (s, e) =>
            {
                if (_model != null) _model.PropertyChanged -= OnModelChanged;
                _model = e.NewValue as TextMessageBoxViewModel;
                if (_model != null) _model.PropertyChanged += OnModelChanged;
                Refresh();
            };
        }

        private void OnModelChanged(object sender, PropertyChangedEventArgs e)
        {
            if (Dispatcher.CheckAccess()) Refresh();
            else Dispatcher.BeginInvoke(new Action(Refresh));
        }

        private void Refresh()
        {
            _text.Inlines.Clear();
            if (_model == null) return;
            _border.Padding = _model.Padding;
            if (!string.IsNullOrEmpty(_model.BackgroundKey)) _border.SetResourceReference(Border.BackgroundProperty, _model.BackgroundKey);
            if (!string.IsNullOrEmpty(_model.ForegroundKey)) _text.SetResourceReference(TextBlock.ForegroundProperty, _model.ForegroundKey);
            _text.FontSize = _model.FontSize;
            _text.FontWeight = FontWeight.FromOpenTypeWeight(_model.FontWeight);
            _text.TextAlignment = _model.TextAlignment;
            var keywords = _model.Keywords.Where(k => !string.IsNullOrEmpty(k)).ToList();
            var content = _model.Content;
            int start = 0;
            while (start < content.Length)
            {
                // The nearest keyword from here goes in bold; the text before it stays plain.
                int at = -1; string word = null;
                foreach (var k in keywords)
                {
                    int i = content.IndexOf(k, start, StringComparison.Ordinal);
                    if (i >= 0 && (at < 0 || i < at)) { at = i; word = k; }
                }
                if (at < 0) { _text.Inlines.Add(new Run(content.Substring(start))); break; }
                if (at > start) _text.Inlines.Add(new Run(content.Substring(start, at - start)));
                _text.Inlines.Add(new Bold(new Run(word)));
                start = at + word.Length;
            }
        }
    }
}
