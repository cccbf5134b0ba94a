using System.Collections.Generic;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;

namespace PrefabComponent.ViewModel
{
    /// <summary>
    /// The text a TextMessageBox shows and how: its content with the words to stress, padding,
    /// weight, size, colour and alignment of the text (brush keys of the skin) and the background key.
    /// </summary>
    public class TextMessageBoxViewModel : ObservableObject
    {
        private string _content = string.Empty;
        private List<string> _keywords = new List<string>();
        private Thickness _padding;
        private int _fontWeight = 400;
        private double _fontSize = 12;
        private string _foregroundKey;
        private TextAlignment _textAlignment = TextAlignment.Left;
        private string _backgroundKey;

        public string Content { get => _content; private set => SetProperty(ref _content, value); }

        /// <summary>The words of Content shown in bold.</summary>
        public List<string> Keywords { get => _keywords; private set => SetProperty(ref _keywords, value); }

        public Thickness Padding { get => _padding; private set => SetProperty(ref _padding, value); }

        /// <summary>The text's OpenType weight (400 normal, 700 bold).</summary>
        public int FontWeight { get => _fontWeight; private set => SetProperty(ref _fontWeight, value); }

        public double FontSize { get => _fontSize; private set => SetProperty(ref _fontSize, value); }

        public string ForegroundKey { get => _foregroundKey; private set => SetProperty(ref _foregroundKey, value); }

        public TextAlignment TextAlignment { get => _textAlignment; private set => SetProperty(ref _textAlignment, value); }

        public string BackgroundKey { get => _backgroundKey; private set => SetProperty(ref _backgroundKey, value); }

        public void SetContent(string content, List<string> keywords)
        {
            Keywords = keywords ?? new List<string>();
            Content = content ?? string.Empty;
        }

        public void SetPadding(Thickness padding)
        {
            Padding = padding;
        }

        public void SetContentStyle(int fontWeight, double fontSize, string foregroundKey, TextAlignment textAlignment)
        {
            FontWeight = fontWeight;
            FontSize = fontSize;
            ForegroundKey = foregroundKey;
            TextAlignment = textAlignment;
        }

        public void SetBackground(string backgroundKey)
        {
            BackgroundKey = backgroundKey;
        }
    }
}
