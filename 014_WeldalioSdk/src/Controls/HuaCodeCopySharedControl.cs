/*
 * Builds a read-only, wrapping text box above a copy button placed at the bottom right. Both the
 * button click and the text box's Loaded event copy the text to the clipboard and open a success
 * tip beside the box. Loading also selects all the text and focuses the box, so the value is
 * copied without a click. Empty text does nothing in either path.
 */
using System.Windows;
using System.Windows.Controls;
using Weldalio.UI.Attach;
using Weldalio.UI.Controls;

namespace Weldalio.Sdk.Controls
{
    public class HuaCodeCopySharedControl : UserControl
    {
        public TextBox text_box;
        public WeldalioPrimaryButton button;

        public HuaCodeCopySharedControl(string value)
        {
            var _text_box = new TextBox
            {
                Margin = new Thickness(10, 10, 10, 0),
                Padding = new Thickness(9,6,9,0),
                IsReadOnly = true,
            };
            text_box = _text_box;
            var _button = new WeldalioPrimaryButton
            {
                Content = "复制",
                Width = 97,
                Margin = new Thickness(12, 6, 10, 6),
                HorizontalAlignment = HorizontalAlignment.Right,
            };
            button = _button;

            var grid = new Grid();
            // The star row is the only proportional row, so it takes all the height the auto row
            // leaves after fitting the button.
            grid.AddRow(new GridLength(100, GridUnitType.Star));
            grid.AddRow(GridLength.Auto);

            text_box.Text = value;
            text_box.TextWrapping = TextWrapping.Wrap;

            grid.Children.Add(text_box);
            grid.Children.Add(button);

            Grid.SetRow(button, 1);

            button.Click += (sender, e) =>
            {
                // Skipping empty text avoids putting an empty string on the clipboard and showing
                // a success tip for it.
                if (!string.IsNullOrEmpty(text_box.Text))
                {
                    Clipboard.SetText(text_box.Text);

                    var tip = new MildTip(text_box)
                    {
                        DirectionType = DirectionType.Right,
                        TextKey = "HuaCode.CopySuccess",
                        TipTypeKey = TipIconType.Success,
                        CloseType = BubbleCloseType.Normal
                    };

                    tip.OpenTip();
                }
            };

            text_box.Loaded += (sender, e) =>
            {
                // Loaded can fire while the box is not shown; the IsVisible check keeps a hidden
                // copy of this control from taking focus or the clipboard.
                if (text_box.IsVisible && !string.IsNullOrEmpty(text_box.Text))
                {
                    text_box.SelectAll();
                    text_box.Focus();

                    Clipboard.SetText(text_box.Text);

                    var tip = new MildTip(text_box)
                    {
                        DirectionType = DirectionType.Right,
                        TextKey = "HuaCode.CopySuccess",
                        TipTypeKey = TipIconType.Success,
                        CloseType = BubbleCloseType.Normal
                    };

                    tip.OpenTip();
                }
            };

            Content = grid;
        }
    }
}
