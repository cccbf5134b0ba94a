/*
 * Overlays a watermark label and a text box in one grid cell, with the text box on top: while
 * empty it is semi-transparent, so the watermark shows through it. The TextChanged handler
 * switches between the two states, restoring MainOpacity and showing the label when the text is
 * empty, and making the box opaque and collapsing the label otherwise. The wrapper properties
 * forward length and text to the inner TextBox, and give the grid cell, label and text box the
 * same width and height so the watermark stays aligned.
 */
using System.Windows;
using System.Windows.Controls;
using Weldalio.Interface;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Sdk;

namespace Weldalio.CompositeControl
{
    public class WaterMarkTextBox : UserControl, Integrate
    {
        private Grid root = new Grid();
        private ColumnDefinition column = new ColumnDefinition();
        private RowDefinition row = new RowDefinition();
        public TextBox tb_main = new TextBox()
        {
            VerticalContentAlignment = VerticalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center,
            MinHeight = 26
        };
        public Label tb_assist = new Label()
        {
            VerticalAlignment = VerticalAlignment.Center,
            VerticalContentAlignment = VerticalAlignment.Center,
            Margin = new Thickness(3, 0, 0, 0)
        };

        /// <summary>
        /// Opacity of the text box while it is empty; 1 is used whenever it has text.
        /// </summary>
        private double _opacity = 0.7;
        private double _width;
        private double _height;

        public double MainOpacity
        {
            get
            {
                return _opacity;
            }
            set
            {
                // Applied at once whether or not the box has text; the next TextChanged with
                // non-empty text sets it back to 1.
                tb_main.Opacity = value;
                _opacity = value;
            }
        }

        public int MaxLength
        {
            get
            {
                return tb_main.MaxLength;

            }
            set
            {
                tb_main.MaxLength = value;
            }
        }


        public double MainWidth
        {
            get
            {
                return _width;
            }
            set
            {
                // The column, watermark and text box get the same width so the overlay lines up
                // exactly; MainHeight does the same for the row.
                column.Width = new GridLength(value);
                tb_assist.Width = value;
                tb_main.Width = value;
                _width = value;
            }

        }


        public double MainHeight
        {
            get
            {
                return _height;
            }
            set
            {
                row.Height = new GridLength(value);
                tb_assist.Height = value;
                tb_main.Height = value;
                _height = value;
            }

        }

        public string Text
        {
            get
            {
                return tb_main.Text;
            }
            set
            {
                tb_main.Text = value;
            }
        }

        public void SetFocus()
        {
            tb_main.Focus();
        }

        /// <summary>
        /// Puts the caret after the last character, with nothing selected (the login box's user
        /// name after a pick from the history).
        /// </summary>
        public void MoveSelectionToEnd()
        {
            tb_main.Select(tb_main.Text.Length, 0);
        }

        public WaterMarkTextBox(string waterMark_key)
        {
            this.tb_main.SetBorderBrushKey(BrushKeys.L2);
            root.ColumnDefinitions.Add(column);
            root.RowDefinitions.Add(row);
            root.AddElement(tb_assist, row: 0, column: 0, row_span: 1, column_span: 1);
            // The watermark is disabled and hidden from hit testing so clicks reach the text box
            // in the same cell.
            tb_assist.IsEnabled = false;
            tb_assist.IsHitTestVisible = false;
            root.AddElement(tb_main, 0, 0);
            tb_main.Opacity = _opacity;
            // Watermark text is looked up by the key passed in; SetMarkContent replaces it with a
            // literal value.
            tb_assist.SetContentKey(waterMark_key);
            tb_assist.IsHitTestVisible = false;
            tb_main.TextChanged += (sender, e) =>
            {
                // Compares with "", so a box holding only spaces counts as filled and hides the
                // watermark.
                if (tb_main.Text == "")
                {
                    tb_main.Opacity = _opacity;
                    tb_assist.Visibility = Visibility.Visible;
                }
                else
                {
                    tb_main.Opacity = 1;
                    tb_assist.Visibility = Visibility.Collapsed;
                }
            };
            this.Content = root;
        }

        public void SetMarkContent(string value)
        {
            tb_assist.Content = value;
        }

        public void IntegrateInto()
        {
            // Removes both borders and makes the text box background transparent so it shows only
            // the host's own background and frame.
            tb_main.BorderThickness = ThickNessHelper.zero;
            tb_assist.BorderThickness = ThickNessHelper.zero;
            tb_main.SetBackgroundKey(BrushKeys.Transparent);
            tb_main.SetBackgroundKey(BrushKeys.Transparent);

        }
    }
}
