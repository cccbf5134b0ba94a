/*
 * Shows a password box over a disabled, click-through label carrying watermark text, both in the
 * single cell of a one-row, one-column grid. While the password is empty the box is drawn at the
 * stored opacity and the label is visible; once any character is typed the box becomes fully
 * opaque and the label is hidden. The size properties resize the grid cell and both children
 * together, and IntegrateInto removes borders and sets both backgrounds to the transparent brush
 * key.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System.Windows;
using System.Windows.Controls;

namespace Product.Voyager.BaseControl
{
    public class WaterMarkPassword : UserControl, Integrate
    {
        Grid root = new();
        ColumnDefinition column = new();
        RowDefinition row = new();
        public PasswordBox tb_main;
        public Label tb_assist;

        double _opacity = 0.7;
        double _width;
        double _height;
        public double MainOpacity
        {
            // Applied at once only while the password is empty; otherwise the stored value takes
            // effect the next time the password is cleared.
            set { if (tb_main.Password == "") tb_main.Opacity = value; _opacity = value; }
            get { return _opacity; }
        }
        public double MainWidth
        {
            set { column.Width = new GridLength(value); tb_assist.Width = value; tb_main.Width = value; _width = value; }
            get { return _width; }
        }

        public double MainHeight
        {
            set { row.Height = new GridLength(value); tb_assist.Height = value; tb_main.Height = value; _height = value; }
            get { return _height; }
        }
        public int MaxLength
        {
            get { return tb_main.MaxLength; }
            set { tb_main.MaxLength = value; }
        }

        public string Password
        {
            get
            {
                return tb_main.Password;
            }
            set
            {
                tb_main.Password = value;
            }
        }

        public void SetFocus()
        {
            tb_main.Focus();
        }

        public void IntegrateInto()
        {
            tb_main.BorderThickness = ThickNessHelper.zero;
            tb_assist.BorderThickness = ThickNessHelper.zero;
            tb_main.SetBackgroundKey(BrushKeys.Transparent);
            tb_assist.SetBackgroundKey(BrushKeys.Transparent);
        }

        public WaterMarkPassword(string waterMark_key)
        {
            tb_main = new PasswordBox { VerticalContentAlignment = VerticalAlignment.Center , VerticalAlignment = VerticalAlignment.Center };
            tb_assist = new Label { VerticalAlignment = VerticalAlignment.Center, VerticalContentAlignment = VerticalAlignment.Center, Margin = new Thickness(3, 0, 0, 0) };
            root.ColumnDefinitions.Add(column);
            root.RowDefinitions.Add(row);
            root.AddElement(tb_assist, 0, 0, 1, 1);
            tb_assist.IsEnabled = false;
            tb_assist.IsHitTestVisible = false;
            // Added after the label, so it is drawn above it and receives input; the label is also
            // excluded from hit testing.
            root.AddElement(tb_main, 0, 0, 1, 1);
            tb_main.Opacity = _opacity;
            // The watermark comes from a resource key; SetMarkContent replaces it with literal
            // text.
            tb_assist.SetContentKey(waterMark_key);
            tb_assist.IsHitTestVisible = false;

            tb_main.PasswordChanged += (object sender, RoutedEventArgs e) =>
            {
                if (tb_main.Password == "")
                {
                    tb_main.Opacity = _opacity;
                    tb_assist.Visibility = Visibility.Visible;
                }
                else
                {
                    tb_main.Opacity = 1;
                    // Hidden rather than Collapsed, so the label keeps its layout space.
                    tb_assist.Visibility = Visibility.Hidden;
                }
            };
            this.Content = root;
        }
        public void SetMarkContent(string value)
        {
            tb_assist.Content = value;
        }
    }
}
