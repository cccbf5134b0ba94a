/*
 * Overlays a PasswordBox on a disabled Label that cannot be clicked and that acts as a watermark,
 * both in one grid cell. While the password is empty, the label is visible and the box is drawn at
 * reduced opacity. Once any character is entered, the label is hidden and the box becomes fully
 * opaque. The size and opacity properties keep the grid cell, the label and the box in step.
 * IntegrateInto removes their borders and sets their backgrounds to the transparent brush key.
 */
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Product.B2B.BaseControl
{
    public class WaterMarkPassword : UserControl, Integrate
    {
        private Grid root { get; } = new Grid();
        private ColumnDefinition column { get; } = new ColumnDefinition();

        private RowDefinition row { get; } = new RowDefinition();
        public PasswordBox tb_main { get; } = new PasswordBox() { VerticalContentAlignment = VerticalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };

        public Label tb_assist { get; } = new Label() { VerticalAlignment = VerticalAlignment.Center, VerticalContentAlignment = VerticalAlignment.Center, Margin = new Thickness(3, 0, 0, 0) };

        /// <summary>
        /// Opacity of the box while it is empty; it is 0.7 by default, and a non-empty box is drawn
        /// at 1.
        /// </summary>
        private double _opacity = 0.7;

        private double _width;

        private double _height;
        public double MainOpacity
        {
            get { return _opacity; }
            // The new value is applied to the box at once, even while it holds text, and stays
            // until the next PasswordChanged resets it.
            set
            {
                tb_main.Opacity = value;
                _opacity = value;
            }
        }

        public double MainWidth
        {
            get { return _width; }
            // The column, the label and the box all get the same width, so the watermark lines up
            // exactly with the box.
            set
            {
                column.Width = new GridLength(value);
                tb_assist.Width = value;
                tb_main.Width = value;
                _width = value;
            }
        }

        public double MainHeight
        {
            get { return _height; }
            // Keeps the row, the label and the box at one height for the same reason.
            set
            {
                row.Height = new GridLength(value);
                tb_assist.Height = value;
                tb_main.Height = value;
                _height = value;
            }
        }

        public int MaxLength
        {
            get { return tb_main.MaxLength; }
            set { tb_main.MaxLength = value; }
        }

        public String Password
        {
            get
            {
                return tb_main.Password;
            }
            set
            {
                this.tb_main.Password = value;
            }
        }

        public void SetFocus()
        {
            this.tb_main.Focus();
        }


        public void Clear()
        {
            this.tb_main.Clear();
        }

        public void MoveSelectionToEnd()
        {
            // PasswordBox has no public way to set the selection, so the non-public Select method
            // is called by reflection. A start of Password.Length with length 0 puts the caret
            // after the last character.
            this.SetSelection(this.tb_main, this.tb_main.Password.Length, 0);
        }
        private void SetSelection(PasswordBox passwordBox, int start, int length)
        {
            passwordBox.GetType().GetMethod("Select", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(passwordBox, new object[] { start, length });
        }

        public void IntegrateInto()
        {
            tb_main.BorderThickness = ThickNessHelper.zero;
            tb_assist.BorderThickness = ThickNessHelper.zero;
            tb_main.SetBackgroundKey("Brush.Transparent");
            tb_assist.SetBackgroundKey("Brush.Transparent");
        }

        public WaterMarkPassword(string waterMark_key)
        {
            tb_assist.SetForegroundKey(LoginBrushKeys.Foreground3);
            root.ColumnDefinitions.Add(column);
            root.RowDefinitions.Add(row);
            root.AddElement(tb_assist, 0, 0, 1, 1);
            // Disabled and hit-test invisible, the label never takes clicks or focus, so the box
            // under it gets them.
            tb_assist.IsEnabled = false;
            tb_assist.IsHitTestVisible = false;
            root.AddElement(tb_main, 0, 0, 1, 1);
            // The box starts empty, so it also starts at the reduced opacity with the watermark
            // showing.
            tb_main.Opacity = _opacity;
            tb_assist.SetContentKey(waterMark_key);
            tb_assist.IsHitTestVisible = false;
            tb_main.PasswordChanged += (sender, e) =>
            {

                if (tb_main.Password == "")
                {
                    this.tb_main.Opacity = _opacity;
                    this.tb_assist.Visibility = Visibility.Visible;
                }
                else
                {
                    this.tb_main.Opacity = 1;
                    // Hidden rather than Collapsed keeps the label's layout space, so the cell
                    // does not resize when the watermark disappears.
                    this.tb_assist.Visibility = Visibility.Hidden;
                }

            };
            this.Content = this.root;
        }

        public void SetMarkContent(string value)
        {
            // Translates the key into text for the current language and assigns that text as the
            // label's content.
            this.tb_assist.Content = Weldalio.UI.Theme.Languages.GetCurrentLanguageText(value, true);
        }
        private void UpdateWaterMark(object sender, RoutedEventArgs e)
        {
            if (this.tb_main.Password == "")
            {
                this.tb_main.Opacity = _opacity;
                this.tb_assist.Visibility = Visibility.Visible;
            }
            else
            {
                this.tb_main.Opacity = 1;
                this.tb_assist.Visibility = Visibility.Hidden;
            }
        }
    }
}
