/*
 * Builds a confirmation body in code: a question line "确定要发出 <action> 吗？" with the action shown in
 * bold, followed by a centred wrap panel that has one rounded, tinted chip per message.
 * ConfigureKey names the setting that the hosting dialog in DialogWindowShow writes when "no tip"
 * is ticked; QuestionAction replaces the OrderConfirm default for some trade types. Foreground and
 * font size are set on the control itself so the text inside inherits them.
 */
using Flight.Sdk;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.CompositeControl
{
    public class TradeActionControl : UserControl
    {
        public string ConfigureKey { get; set; } = ConfigureKeys.OrderConfirm;

        public TradeActionControl(string action, List<string> messages)
        {
            // The vertical stack is the control's single child and holds the question row above
            // the chip panel.
            StackPanel stackPanel = new StackPanel() { Orientation = Orientation.Vertical };
            // Foreground and FontSize are inherited WPF properties, so every TextBlock below uses
            // these keys unless it overrides them.
            this.SetForegroundKey(BrushKeys.DataUnchanged);
            this.SetFontSizeKey(FontKeys.Normal);
            this.Content = stackPanel;
            //提示
            StackPanel tipRow = new StackPanel() { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 0, 0, 8) };
            TextBlock tipBlock = new TextBlock()
            {
                Text = "确定要发出",
                Margin = new Thickness(0, 0, 6, 0),
                VerticalAlignment = VerticalAlignment.Center
            };
            tipRow.Children.Add(tipBlock);
            tipBlock = new TextBlock()
            {
                Text = action,
                Margin = new Thickness(0, 0, 0, 0),
                FontWeight = FontWeights.Bold,
                VerticalAlignment = VerticalAlignment.Center
            };
            // Only the action text overrides the inherited brush, using the C1 key.
            tipBlock.SetForegroundKey(BrushKeys.C1);
            tipRow.Children.Add(tipBlock);

            tipBlock = new TextBlock()
            {
                Text = "吗？",
                Margin = new Thickness(6, 0, 0, 0),
                VerticalAlignment = VerticalAlignment.Center
            };
            tipRow.Children.Add(tipBlock);
            stackPanel.Children.Add(tipRow);

            // Negative left and right margins let the wrap panel reach 16 units past both sides of
            // the control.
            WrapPanel mainPanel = new WrapPanel() { Orientation = Orientation.Horizontal, VerticalAlignment = VerticalAlignment.Stretch, Margin = new Thickness(-16,0,-16,0) };
            stackPanel.Children.Add(mainPanel);

            int i = 0;
            // A null list throws here; an empty list adds no chips and leaves only the question
            // row.
            foreach (var mess in messages)
            {
                Border border = new Border();
                // The last chip gets no right margin. With three messages, the first two get a
                // right margin of 6 and the third gets 0, and every chip keeps a bottom margin of
                // 6.
                if (i != messages.Count - 1)
                {
                    border.Margin = new Thickness(0, 0, 6, 6);
                }
                else
                {
                    border.Margin = new Thickness(0, 0, 0, 6);
                }
                border.CornerRadius = new CornerRadius(2);

                tipBlock = new TextBlock()
                {
                    Text = mess,
                    Padding = new Thickness(10, 5, 10, 5)
                };
                border.Child = tipBlock;
                border.SetBackgroundKey(BrushKeys.F3);
                mainPanel.Children.Add(border);
                i++;
            }
            

            // Centring the panel makes chips that wrap onto a partly filled row sit in the middle.
            mainPanel.HorizontalAlignment = HorizontalAlignment.Center;
            mainPanel.VerticalAlignment = VerticalAlignment.Center;
        }
    }
}
