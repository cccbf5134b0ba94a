using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace Weldalio.Sdk
{
    /// <summary>
    /// A text block that shows FullText (else its Text) with each occurrence of HighLightTexts in
    /// SingleHighLightColor, while UseSingleHighLightColor is set; the rest keeps its foreground.
    /// </summary>
    public class HighLightTextBlock : TextBlock
    {
        public static readonly DependencyProperty SingleHighLightColorProperty = DependencyProperty.Register(
            nameof(SingleHighLightColor), typeof(Brush), typeof(HighLightTextBlock), new PropertyMetadata(null, (d, e) => ((HighLightTextBlock)d).Refresh()));

        private string fullText;
        private List<string> highLightTexts = new List<string>();
        private bool useSingleHighLightColor;

        public Brush SingleHighLightColor
        {
            get => (Brush)GetValue(SingleHighLightColorProperty);
            set => SetValue(SingleHighLightColorProperty, value);
        }

        public bool UseSingleHighLightColor
        {
            get => useSingleHighLightColor;
            set { useSingleHighLightColor = value; Refresh(); }
        }

        public string FullText
        {
            get => fullText ?? Text;
            set { fullText = value; Refresh(); }
        }

        public List<string> HighLightTexts
        {
            get => highLightTexts;
            set { highLightTexts = value ?? new List<string>(); Refresh(); }
        }

        private void Refresh()
        {
            var text = FullText ?? string.Empty;
            Inlines.Clear();
            var start = 0;
            while (start < text.Length)
            {
                int at = -1, length = 0;
                foreach (var part in highLightTexts)
                {
                    var found = string.IsNullOrEmpty(part) ? -1 : text.IndexOf(part, start, System.StringComparison.Ordinal);
                    if (found >= 0 && (at < 0 || found < at))
                    {
                        at = found;
                        length = part.Length;
                    }
                }
                if (at < 0)
                {
                    Inlines.Add(new Run(text.Substring(start)));
                    break;
                }
                if (at > start)
                {
                    Inlines.Add(new Run(text.Substring(start, at - start)));
                }
                var run = new Run(text.Substring(at, length));
                if (useSingleHighLightColor && SingleHighLightColor != null)
                {
                    run.Foreground = SingleHighLightColor;
                }
                Inlines.Add(run);
                start = at + length;
            }
        }
    }
}
