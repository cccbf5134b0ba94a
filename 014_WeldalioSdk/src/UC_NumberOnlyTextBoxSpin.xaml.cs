/*
 * Builds a numeric spinner: a NumberOnlyTextBox with up and down buttons stacked beside it. The
 * constructor creates the box with the given limits and docks it left, then asks make_button for
 * each button. Each button's Click handler reads the box's Text and its public _max and _min
 * fields, then writes the stepped value back. The box's own TextChanged clamping still applies
 * after that.
 */
using Weldalio;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Weldalio.UI.Controls;
using Weldalio.UI;


namespace Weldalio.Sdk
{
    public class NumberTextBoxSpin : DockPanel
    {
        public string LabelName = "";
        public NumberOnlyTextBox text_box;
        /// <summary>
        /// The argument order is max then min, the same as the NumberOnlyTextBox constructor.
        /// </summary>
        public NumberTextBoxSpin(int max,int min) 
        {
            text_box=new NumberOnlyTextBox(max, min) { Width = 30};
            text_box.SetValue(DockPanel.DockProperty, Dock.Left);

            DockPanel sub_panel = new DockPanel();
            // The content string only chooses which branch make_button takes: "+" gives an
            // incrementing button, and anything else gives a decrementing one.
            TransparentButton up_button = make_button("+",text_box);
            TransparentButton down_button = make_button("-",text_box);
            sub_panel.Children.Add(up_button);
            sub_panel.Children.Add(down_button);
            (up_button).SetValue(DockPanel.DockProperty, Dock.Top);
            (down_button).SetValue(DockPanel.DockProperty, Dock.Bottom);

            this.Children.Add(text_box);
            this.Children.Add(sub_panel);
            sub_panel.SetValue(DockPanel.DockProperty, Dock.Left);
            sub_panel.SetValue(DockPanel.DockProperty, Dock.Right);
        }

        TransparentButton make_button(string content, NumberOnlyTextBox text_box)
        {
            TransparentButton up_button = new TransparentButton()
            {
                Width = 20,
                Height = 10,
                HorizontalAlignment = HorizontalAlignment.Left,
                FontSize = 10
            };
            if (content.Equals("+"))
            {
                WeldalioIcon up_icon = new WeldalioIcon("DrawingGroup.Up")
                {
                    SizePattern = IconSizePattern.Control
                };
                up_button.Content = new Label()
                { 
                Width=19,
                Height=9,
                Content= up_icon,
                Margin=new Thickness(2,-1,0,0)
                };
                up_button.Click += (sender, e) =>
                {
                    // An empty box jumps straight to 1 without checking the limits. The box's
                    // TextChanged handler then clamps it when the box lacks keyboard focus, for
                    // example to 5 when _min is 5.
                    if (string.IsNullOrEmpty(text_box.Text))
                    {
                        text_box.Text = "1";
                        return;
                    }
                    int number = -1;
                    if (int.TryParse(text_box.Text, out number))
                    {
                        // Caps the value at _max: with _max 10 and Text "10", number becomes 9 and
                        // the box is written back as "10". Text that does not parse is left as it
                        // is.
                        if (number + 1 > text_box._max)
                        {
                            number = text_box._max - 1;
                        }
                        text_box.Text = (number + 1).ToString();
                    }
                };
            }
            else
            {
                WeldalioIcon down_icon = new WeldalioIcon("DrawingGroup.Down")
                {
                    SizePattern = IconSizePattern.Control
                };
                up_button.Content = new Label()
                {
                    Width = 19,
                    Height = 9,
                    Content = down_icon,
                    Margin = new Thickness(2, -1, 0, 0)
                };
                up_button.Click += (sender, e) =>
                {
                    if (string.IsNullOrEmpty(text_box.Text))
                    {
                        text_box.Text = "1";
                        return;
                    }
                    int number = -1;
                    if (int.TryParse(text_box.Text, out number))
                    {
                        // Floors the value at _min: with _min 0 and Text "0", number becomes 1 and
                        // the box stays "0".
                        if (number - 1 < text_box._min)
                        {
                            number = text_box._min + 1;
                        }
                        text_box.Text = (number - 1).ToString();
                    }
                };
            }
            return up_button; 
            
        }
    }
}
