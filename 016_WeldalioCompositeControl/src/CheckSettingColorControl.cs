/*
 * Builds a small colour picker: a 3-by-3 grid whose top row holds a header label and whose next
 * two rows hold six 15-pixel swatches. Each swatch is filled and outlined with the brush key that
 * Helpers.CheckNumberColorList gives for its index. Each swatch's Label carries a hidden checkmark
 * Path. set_active_color shows the checkmark on one swatch and hides the previous one, and
 * get_cur_index reads the chosen index back from the shared check_info tag. The hover handlers
 * only resize the swatch and nudge the checkmark.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

using System.Windows.Shapes;
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Util;
using Weldalio.Sdk.Controls;

namespace Weldalio.CompositeControl
{
    public class CheckSettingColorControl : UserControl
    {
        /// <summary>
        /// The swatch label whose checkmark is showing, or null when no colour is chosen.
        /// </summary>
        Label actived_label;
        /// <summary>
        /// Indexed by colour number 0 to 5; each entry is the Label returned by add_label, whose
        /// Content is the checkmark Path.
        /// </summary>
        Label[] number_list = new Label[6];
        public CheckSettingColorControl()
        {
            var g1 = new Grid();
            g1.Margin = new Thickness(0, 6, 0, 6);
            g1.Width = 80;
            g1.Height = 85;
            controls_helper.set_grid_column_row(g1, 3, 3);
            Content = g1;

            var l1 = controls_helper.CreateResourceLabel("SecurityGrid.Color", 0, new Thickness(3, 0, 3, 3), HorizontalAlignment.Left);
            g1.Children.Add(l1);
            Grid.SetColumnSpan(l1, 3);

            // Indexes fill the grid row by row, so index 4 lands in row 2, column 1.
            number_list[0] = add_label(1, 0, 0,Helpers.CheckNumberColorList(0));
            number_list[1] = add_label(1, 1, 1,Helpers.CheckNumberColorList(1));
            number_list[2] = add_label(1, 2, 2,Helpers.CheckNumberColorList(2));

            number_list[3] = add_label(2, 0, 3,Helpers.CheckNumberColorList(3));
            number_list[4] = add_label(2, 1, 4,Helpers.CheckNumberColorList(4));
            number_list[5] = add_label(2, 2, 5,Helpers.CheckNumberColorList(5));
        }
        Label add_label(int r, int c, int index, string brush_res_key)
        {
            // One check_info instance is shared by the border, label and checkmark tags, so any of
            // them leads back to the same index.
            check_info item = new check_info() {m_index = index,m_type = check_type.color_type };
            var b1 = new Border();
            b1.MouseEnter+=Border_MouseEnter;
            b1.MouseLeave+=Border_MouseLeave;
            b1.Tag = item;
            var g = Content as Grid;
            // Shared checkmark geometry from application resources; the Path draws it in white
            // over the swatch brush.
            Geometry p=Application.Current.Resources["Checkmark"] as Geometry;
            
            Path p1 = new Path() { Data = p, Height = 14, Width = 14, Fill = Brushes.White };
            var l = controls_helper.CreateQuickLabel(p1, 0, ThickNessHelper.zero, HorizontalAlignment.Center);
            
            // Hidden until set_active_color picks this swatch.
            p1.Visibility = Visibility.Collapsed;
            p1.Margin =new Thickness(1, 1, 0, 0);
            b1.SetValue(System.Windows.Controls.Border.CornerRadiusProperty, new CornerRadius(2));
            b1.Child =l;
            p1.Tag = item;
            l.HorizontalContentAlignment = HorizontalAlignment.Center;
            l.VerticalContentAlignment = VerticalAlignment.Center;
            l.Content = p1;
            b1.Width = 15;
            b1.Height = 15;
            l.Padding = ThickNessHelper.zero;
            l.SetBackgroundKey(brush_res_key);
            l.Tag = item;
            b1.Margin = new Thickness(3);
            b1.BorderThickness = new Thickness(1);
            b1.SetBorderBrushKey(brush_res_key);
            g.Children.Add(b1);
            Grid.SetRow(b1, r); Grid.SetColumn(b1, c);
            // The Label is returned rather than the Border because set_active_color toggles the
            // Path held in its Content.
            return l;
        }

        /// <summary>
        /// Restores the 15-pixel size and checkmark offset set in add_label; a failed cast is
        /// swallowed by the empty catch.
        /// </summary>
        private void Border_MouseLeave(object sender, MouseEventArgs e)
        {
            try
            {
                (sender as Border).Height=15;
                (sender as Border).Width=15;
               ( ((sender as Border).Child as Label).Content as Path).Margin = new Thickness(1,1,0,0);
            }
            catch { }
        }
        /// <summary>
        /// Grows the swatch by two pixels and shifts the checkmark by one so it stays centred in
        /// the larger box.
        /// </summary>
        private void Border_MouseEnter(object sender, MouseEventArgs e)
        {
            try
            {
                (sender as Border).Height = 17;
                (sender as Border).Width = 17;
                (((sender as Border).Child as Label).Content as Path).Margin = new Thickness(2, 2, 0, 0);
            }
            catch { }
        }
        
        /// <summary>
        /// An index outside 0 to 5, such as -1, hides the current checkmark and leaves nothing
        /// chosen.
        /// </summary>
        public void set_active_color(int index)
        {
            if (actived_label != null)
            {
                (actived_label.Content as Path).Visibility = Visibility.Collapsed;
            }
            if (index >= 0 && index < number_list.Length)
            {
                actived_label = number_list[index];
                (actived_label.Content as Path).Visibility = Visibility.Visible;
            }
            else
                actived_label = null;
        }
        /// <summary>
        /// Returns the stored m_index of the active swatch, or -1 when none is chosen.
        /// </summary>
        public int get_cur_index()
        {
            if (actived_label != null)
            {
                return (actived_label.Tag as check_info).m_index;
            }
            return -1;
        }
    }
}
