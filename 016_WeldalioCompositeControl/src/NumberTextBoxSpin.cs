/*
 * Pairs a NumberOnlyTextBox with a bordered column of up and down buttons, docking the box on the
 * left and the buttons on the right. The buttons edit the inner box's Text directly, so the box's
 * own TextChanged clamping and TextChangedEventHandler see these changes like typed input. Text,
 * Max, Min and SetMaxAndMin pass straight through to that inner box.
 */
namespace Weldalio.CompositeControl
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;

    using Weldalio.UI.Controls;

    public class NumberTextBoxSpin : DockPanel
    {
        /// <summary>
        /// The inner box is created in the constructor, and every wrapper member reads or writes
        /// it, so it must not be replaced with null.
        /// </summary>
        public NumberOnlyTextBox TextBox;
        public string Text
        {
            get
            {
                return TextBox.Text;
            }

            set
            {
                TextBox.Text = value;
            }
        }

        /// <summary>
        /// Write-only pass-throughs; unlike SetMaxAndMin, they leave the inner box's tooltip
        /// showing the previous range.
        /// </summary>
        public int Max
        {
            set
            {
                TextBox.Max = value;
            }
        }

        public int Min
        {
            set
            {
                TextBox.Min = value;
            }
        }
        /// <summary>
        /// Defaults to a range of 0 to 10, narrower than the inner box's own default.
        /// </summary>
        public NumberTextBoxSpin()
            : this(10, 0)
        {
        }

        public void SetMaxAndMin(int max, int min)
        {
            this.TextBox.SetMaxAndMin(max, min);
        }

        public NumberTextBoxSpin(int max, int min)
            : this(max, min, true)
        {
        }

        #region constructor

        public string LabelName = "";
        public NumberTextBoxSpin(int max, int min, bool addInputEvent)
            : base()
        {
            TextBox = new NumberOnlyTextBox(max, min, addInputEvent);
            TextBox.Width = 30;
            TextBox.TextAlignment = TextAlignment.Left;
            TextBox.VerticalContentAlignment = VerticalAlignment.Center;
            TextBox.Focusable = true;
            DockPanel.SetDock(TextBox, Dock.Left);
            var panel = new DockPanel();
            // Each button gets its own click handler in make_button; the + and - strings only
            // select the icon, the margin and the step direction.
            var upButton = this.make_button("+", this.TextBox);
            var downButton = this.make_button("-", this.TextBox);
            var border = this.MakeBorder();
            panel.Children.Add(upButton);
            panel.Children.Add(downButton);
            DockPanel.SetDock(upButton, Dock.Top);
            DockPanel.SetDock(downButton, Dock.Bottom);
            border.Child = panel;
            Children.Add(this.TextBox);
            Children.Add(border);

            DockPanel.SetDock(panel, Dock.Left);
            DockPanel.SetDock(border, Dock.Right);
        }

        /// <summary>
        /// Builds one small spin button. Its click first gives the inner box focus, then steps the
        /// box's text by one, staying within Max or Min.
        /// </summary>
        private TransparentButton make_button(string content, NumberOnlyTextBox text_box)
        {
            TransparentButton button = new TransparentButton();
            button.Width = 14;
            button.Height = 10;
            button.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            button.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
            button.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            button.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
            button.FontSize = 10;
            WeldalioIcon icon;

            if (content.Equals("+"))
            {
                icon = new WeldalioIcon("DrawingGroup.Up");
                icon.SizePattern = IconSizePattern.Small;
            }
            else
            {
                icon = new WeldalioIcon("DrawingGroup.Down");
                icon.SizePattern = IconSizePattern.Small;
            }

            icon.HorizontalAlignment = HorizontalAlignment.Center;
            icon.VerticalAlignment = VerticalAlignment.Center;

            var label = new Label() { Width = 11, Height = 9, Content = icon, Margin = content.Equals("+") ? new Thickness(2, 1, 0, 0) : new Thickness(2, 0, 0, 1) };
            button.Content = label;
            if (content.Equals("+"))
            {
                button.Click += (object sender, RoutedEventArgs e) =>
                {
                    // Focusing the box first also lets the mouse wheel step it afterwards, since
                    // the wheel handler requires keyboard focus.
                    TextBox.Focus();
                    // An empty box becomes 1 from either button, without checking Min or Max.
                    if (string.IsNullOrEmpty(text_box.Text))
                    {
                        text_box.Text = "1";
                        return;
                    }

                    int k = -1;
                    if (int.TryParse(text_box.Text, out k))
                    {
                        if (k + 1 > text_box.Max)
                        {
                            k = text_box.Max - 1;
                        }
                        text_box.Text = (k + 1).ToString();
                    }
                    else
                    {
                        // Decimal text is truncated before stepping: 2.7 gives (int)2.7 + 1 = 3.
                        // With Max 3 and text 2.7, d+1 = 3.7 > 3, so d becomes 2 and the result is
                        // still 3.
                        double d;
                        if (double.TryParse(text_box.Text, out d))
                        {
                            if (d + 1 > text_box.Max)
                            {
                                d = text_box.Max - 1;
                            }
                            text_box.Text = ((int)d + 1).ToString();
                        }
                    }
                };
            }
            else
            {
                button.Click += (object sender, RoutedEventArgs e) =>
                {
                    TextBox.Focus();
                    if (string.IsNullOrEmpty(text_box.Text))
                    {
                        text_box.Text = "1";
                        return;
                    }
                    int k = -1;
                    // Down only handles whole numbers, so decimal text is left unchanged. Example
                    // with Min 0: text 0 gives k-1 = -1 < 0, so k becomes 1 and the text is set to
                    // 0.
                    if (int.TryParse(text_box.Text, out k))
                    {
                        if (k - 1 < text_box.Min)
                        {
                            k = text_box.Min + 1;
                        }
                        text_box.Text = (k - 1).ToString();
                    }
                };
            }

            return button;
        }

        private Border MakeBorder()
        {
            Border border = new Border();
            // The border has no left edge, so the frame meets the text box's right edge. Its brush
            // is bound to the text box, so both outlines change together.
            border.BorderThickness = new System.Windows.Thickness(0, 1, 1, 1);
            BindingOperations.SetBinding(border, Border.BorderBrushProperty,
                     new Binding { Path = new PropertyPath("BorderBrush"), Source = TextBox });
            return border;
        }
        #endregion
    }
}
