/*
 * Builds a number-marker picker: a bordered grid of 3 columns and 4 rows, with a header row and
 * nine markers numbered 1 to 9 in rows 1 to 3. Each marker stacks a coloured flag-shaped Path
 * under a Border that holds a Label whose Content is a number glyph. The Border's Tag points to
 * that flag, so the hover handlers and set_active_number can reach it. set_active_number turns the
 * chosen marker into a solid box and restores the previous one, and get_cur_index reads the index
 * back from the label's check_info. The centre marker, index 4, is active from construction.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Interface;
using Weldalio.Core;
using Weldalio.UI.StandardWindows;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;

namespace Weldalio.CompositeControl
{
    public class CheckSettingNumberControl : UserControl
    {
        /// <summary>
        /// Label of the active marker; its Parent is the marker Border. Null when nothing is
        /// active.
        /// </summary>
        Label actived_label;
        /// <summary>
        /// Indexed 0 to 8; entry i shows the number i + 1.
        /// </summary>
        Label[] number_list = new Label[9];
        public CheckSettingNumberControl()
        {
            var b1 = new Border();
            var g1 = new Grid()
            {
                Margin = new Thickness(0, 6, 0, 6),
                Width = 80,
                Height = 100
            };
            controls_helper.set_grid_column_row(g1, 3, 4);
            b1.Child = g1;
            Content = b1;
            // Gives the outer Border a one-pixel bottom edge; no brush is set here.
            b1.BorderThickness = new Thickness(0,0,0,1);
            var l1 = controls_helper.CreateResourceLabel("SecurityGrid.Number", 0, new Thickness(3, 0, 3, 3), HorizontalAlignment.Left);
            g1.Children.Add(l1);
            Grid.SetColumn(l1, 0); Grid.SetRow(l1, 0); Grid.SetColumnSpan(l1, 3);


            number_list[0] = add_number_label(1, 0, 0,Helpers.CheckNumberColorList(0));
            number_list[1] = add_number_label(1, 1, 1,Helpers.CheckNumberColorList(1));
            number_list[2] = add_number_label(1, 2, 2,Helpers.CheckNumberColorList(2));

            number_list[3] = add_number_label(2, 0, 3,Helpers.CheckNumberColorList(3));
            number_list[4] = add_number_label(2, 1, 4,Helpers.CheckNumberColorList(4));
            number_list[5] = add_number_label(2, 2, 5,Helpers.CheckNumberColorList(5));

            number_list[6] = add_number_label(3, 0, 6,Helpers.CheckNumberColorList(6));
            number_list[7] = add_number_label(3, 1, 7,Helpers.CheckNumberColorList(7));
            number_list[8] = add_number_label(3, 2, 8,Helpers.CheckNumberColorList(8));
            // Selects index 4, the number 5 in the middle cell, so a marker is active by default.
            set_active_number(4);
        }
        /// <summary>
        /// Puts the flag and the marker Border in the same grid cell, the flag at Z-index 1 below
        /// the Border at Z-index 2, and returns the Label that number_list stores.
        /// </summary>
        public Label add_number_label(int r, int c, int index,String brush_res_key)
        {
            // m_type is left at its default here, unlike the colour swatches.
            check_info item = new check_info() { m_index = index };

            Border BgImage = new Border()
            {
                HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                VerticalAlignment = System.Windows.VerticalAlignment.Center,
            };            
            BgImage.MouseLeave+=Border_MouseLeave;
            BgImage.MouseEnter+=Border_MouseEnter;
            // This Tag is replaced by the flag Path further down; the check_info stays only on the
            // Label and the glyph.
            BgImage.Tag = item;
            Grid g = (Content as Border).Child as Grid;
            //背景框
            Path BgPath = new Path()
            {
                HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                VerticalAlignment = System.Windows.VerticalAlignment.Center,
                Width = 12,
                Height = 15,
            };
            BgPath.Name = "SweepLine";
            BgPath.StrokeThickness = 0;
            BgPath.Stretch = Stretch.Uniform;
            // A 12 by 15 outline with a notch cut into the bottom edge; Stretch.Uniform scales it
            // into the Path's box.
            BgPath.Data = Geometry.Parse("M0,0 L12,0 L12,15 L6,13 L0,15 z");   
            #region 对应的底色颜色修改处
            // set_active_number later copies this Fill onto the Border when the marker is chosen.
            BgPath.Fill = Theme.Brushes[brush_res_key];
            #endregion
            Panel.SetZIndex(BgPath, 1);
            //标注路径
            Path BtPath = NumDicCollection.GetFlagPath(NumDicCollection.NumDic[(index + 1).ToString()]);
            BtPath.Width = 6;
            BtPath.Height = 7;
            BtPath.Tag = item;
            // Numbers 1 to 3 and 7 to 9 (indexes 0 to 2 and 6 to 8) get a one-pixel upward nudge,
            // while 4 to 6 keep a zero margin. Border_MouseLeave reapplies the same rule by index.
            if ((index + 1) < 4 || (index + 1) > 6)
            {
                BtPath.Margin = new Thickness(0, -1, 0, 0);
            }
            Label label = controls_helper.CreateQuickLabel(BtPath, 0, ThickNessHelper.zero, System.Windows.HorizontalAlignment.Center);
            label.SetFontSizeKey(FontKeys.Smaller);
            label.Tag = item;
            
            BgImage.Width = 16; 
            BgImage.Height = 16;
            BgImage.SetValue(System.Windows.Controls.Border.CornerRadiusProperty, new CornerRadius(2));
            BgImage.Child = label;
            BgImage.BorderThickness = new Thickness(1);
            // From here on the Border's Tag is the flag Path, and the hover handlers and
            // set_active_number all cast it to Path.
            BgImage.Tag = BgPath;
            Panel.SetZIndex(BgImage, 2);
            Grid.SetRow(BgPath, r); Grid.SetColumn(BgPath, c);g.Children.Add(BgPath);
            
            g.Children.Add(BgImage);
            Grid.SetRow(BgImage, r); Grid.SetColumn(BgImage, c);
            
            return label;
        }


        /// <summary>
        /// 鼠标进入前面板，标志原素变大
        /// </summary>
        private void Border_MouseEnter(object sender, MouseEventArgs e)
        {
            // The flag is redrawn with a wider 13 by 17 outline to fill the enlarged cell; a
            // failed cast ends the handler silently.
            try
            {
                (sender as Border).Width = 17;
                (sender as Border).Height = 17;

                // The glyph grows by a factor of 1.2, from 6 by 7 to 7.2 by 8.4, as the Border
                // grows from 16 to 17.
                Path BtPath = (((sender as Border).Child as Label).Content as Path);
                BtPath.Width = 7.2;
                BtPath.Height = 8.4;

                ((sender as Border).Tag as Path).Width = 17;
                ((sender as Border).Tag as Path).Height = 17;
                ((sender as Border).Tag as Path).Data = Geometry.Parse("M0,0 L13,0 L13,17 L6.5,15 L0,17 z");
            }
            catch
            {

            }
        }
        /// <summary>
        /// Undoes Border_MouseEnter: the Border returns to 16, the flag to 12 by 15 with its
        /// original outline, and the glyph to 6 by 7.
        /// </summary>
        private void Border_MouseLeave(object sender, MouseEventArgs e)
        {
            try
            {
                (sender as Border).Width = 16;
                (sender as Border).Height = 16;

                ((sender as Border).Tag as Path).Width = 12;
                ((sender as Border).Tag as Path).Height = 15;

                (((sender as Border).Child as Label).Content as Path).Margin = ThickNessHelper.zero;
                (((sender as Border).Child as Label).Content as Path).Width = 6;
                (((sender as Border).Child as Label).Content as Path).Height = 7;
                // The margin was reset to zero just above, so the outer-row offset from
                // add_number_label is applied again. m_index < 3 || > 5 covers the same markers as
                // number < 4 || > 6.
                Path BtPath = (((sender as Border).Child as Label).Content as Path);
                check_info item_info = BtPath.Tag as check_info;
                if (item_info.m_index < 3 || item_info.m_index > 5)
                {
                    BtPath.Margin = new Thickness(0, -1, 0, 0);//个性化偏移处
                }
                ((sender as Border).Tag as Path).Data = Geometry.Parse("M0,0 L12,0 L12,15 L6,13 L0,15 z");
            }
            catch
            {
            }
        }

        /// <summary>
        /// First restores the previously active marker, then activates the new one. An index
        /// outside 0 to 8, such as -1, leaves nothing active.
        /// </summary>
        public void set_active_number(int index)
        {
            if (actived_label != null)
            {
                
                var b = actived_label.Parent as Border;
                if (b != null)
                {
                    (b.Tag as Path).Visibility = Visibility.Visible;
                    b.Background = Brushes.Transparent;
                    b.BorderBrush = Brushes.Transparent;
                }
                (actived_label.Content as Path).SetResourceReference(Path.FillProperty, BrushKeys.F1);
                actived_label.Background = Brushes.Transparent;
            }
            // Cleared before the range check, so an invalid index ends with no active marker.
            actived_label = null;

            if (index >= 0 && index < number_list.Length)
            {
                actived_label = number_list[index];
                var border = actived_label.Parent as Border;
                if (border != null)
                {
                    // The active marker becomes a solid box in the flag's colour, and the flag
                    // behind it is hidden.
                    border.Background = (border.Tag as Path).Fill;
                    border.BorderBrush = (border.Tag as Path).Fill;
                    (border.Tag as Path).Visibility = Visibility.Collapsed;
                }
                    (actived_label.Content as Path).SetResourceReference(Path.FillProperty, BrushKeys.F1);
            }
        }
        /// <summary>
        /// Returns the active marker's index from its Label's check_info, or -1 when none is
        /// active.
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
