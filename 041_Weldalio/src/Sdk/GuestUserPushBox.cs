using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using Weldalio.UI;
using Weldalio.UI.Controls;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The prompt a guest user gets where a feature needs a registered account (shown by
    /// Helpers.ShowGuestUserMessageBox): either the given lines, one a paragraph, or one
    /// message whose highlighted words take the highlight brush; a button closes it.
    /// </summary>
    public class GuestUserPushBox : UserControl
    {
        /// <summary>The message and the words of it drawn in the highlight brush.</summary>
        public class MessageInfo
        {
            public string Message { get; set; }

            public List<string> HighLightTexts { get; set; }

            public Brush HighLightForeground { get; set; }
        }

        private readonly StackPanel lines = new StackPanel { Margin = new Thickness(30, 30, 30, 10) };

        public GuestUserPushBox(IEnumerable<string> messageLines) : this()
        {
            foreach (var line in messageLines ?? new string[0])
            {
                MakeLine(new Run(line));
            }
        }

        public GuestUserPushBox(MessageInfo info) : this()
        {
            var block = MakeLine();
            foreach (var (text, highlighted) in Helpers.SplitHighlights(info?.Message, info?.HighLightTexts))
            {
                var run = new Run(text);
                if (highlighted && info.HighLightForeground != null)
                {
                    run.Foreground = info.HighLightForeground;
                }
                block.Inlines.Add(run);
            }
        }

        private GuestUserPushBox()
        {
            var close = new WeldalioPrimaryButton { ContentKey = "Common.GotIt", Width = 120, Margin = new Thickness(0, 10, 0, 30), HorizontalAlignment = HorizontalAlignment.Center };
            close.Click += (sender, e) =>
            {
                var window = Window.GetWindow(this);
                if (window != null)
                {
                    window.DialogResult = true;
                }
            };
            var panel = new DockPanel();
            DockPanel.SetDock(close, Dock.Bottom);
            panel.Children.Add(close);
            panel.Children.Add(lines);
            Content = panel;
        }

        private TextBlock MakeLine(params Inline[] inlines)
        {
            var block = new TextBlock { TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 0, 0, 8) };
            block.SetForegroundKey(BrushKeys.C2);
            block.SetFontSizeKey(FontKeys.Normal);
            block.Inlines.AddRange(inlines);
            lines.Children.Add(block);
            return block;
        }
    }
}
