/*
 * Shows one order-flow record in two rows: a title with a volume on top, and time, price, volume
 * and amount below, under a thin top border. The constructor builds the elements once with
 * placeholder text. SetData then rewrites text, colours and visibility in place on each update,
 * and CatchReqException puts dashes back after a failed request.
 */
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Windows.Controls;
using System.Windows;

namespace Weldalio.Widgets
{
    /// <summary>
    /// 逐笔成交数据明细
    /// </summary>
    public class Level2_show:UserControl
    {
        Border border;
        TextBlock action_mode;
        TextBlock DealVolumn;
        TextBlock action_time;
        TextBlock action_price;
        TextBlock action_volumn;
        TextBlock action_money;

        DockPanel wrap_11;
        DockPanel wrap_12;
        DockPanel maindock;



        /// <summary>
        /// Resets the five value fields to dashes; the title and any colours or hidden fields set
        /// by SetData are left as they are.
        /// </summary>
        public void CatchReqException() {

            DealVolumn.Text = "----";
            action_time.Text = "--";
            action_price.Text = "--";
            action_volumn.Text = "--";
            action_money.Text = "--";
        }
        public Level2_show(string Text)
        {
            border = new Border() { Margin = new Thickness(10, 0, 10, 0), Padding = new Thickness(10, 0, 10, 0) };
            action_mode = new TextBlock() { TextAlignment = TextAlignment.Left,Padding = new Thickness(0) };
            DealVolumn = new TextBlock() { TextAlignment = TextAlignment.Center, Padding = new Thickness(0) };
            action_time = new TextBlock() { TextAlignment = TextAlignment.Left, MinWidth = 70 };
            action_price = new TextBlock() { TextAlignment = TextAlignment.Center, MinWidth = 40 };
            action_volumn = new TextBlock() { TextAlignment = TextAlignment.Center, MinWidth = 65};
            action_money = new TextBlock() { TextAlignment = TextAlignment.Center };
            wrap_11 = new DockPanel() { Margin = new Thickness(0, 5, 0, 5) };
            // wrap_12 lets its last child, the amount, take the remaining width while the other
            // fields keep their minimum widths.
            wrap_12 = new DockPanel() { Margin = new Thickness(0, 5, 0, 5) ,LastChildFill = true};
            maindock = new DockPanel();

            action_mode.Text = Text;
            action_mode.SetForegroundKey(BrushKeys.C1);
            action_mode.SetFontSizeKey(FontKeys.Smaller);

            DealVolumn.Text = ("--");
            DealVolumn.SetForegroundKey(BrushKeys.C1);
            DealVolumn.SetFontSizeKey(FontKeys.Smaller);
            action_time.Text = "----";
            action_time.SetForegroundKey(BrushKeys.C2);
            action_time.SetFontSizeKey(FontKeys.Smaller);
            action_price.Text = ("--");
            action_price.SetForegroundKey(BrushKeys.C2);
            action_price.SetFontSizeKey(FontKeys.Smaller);
            action_volumn.Text = ("--");
            action_volumn.SetForegroundKey(BrushKeys.C2);
            action_volumn.SetFontSizeKey(FontKeys.Smaller);
            action_money.Text = ("--");
            action_money.SetForegroundKey(BrushKeys.C2);
            action_money.SetFontSizeKey(FontKeys.Smaller);
          
            // The top row holds the title on the left and the total volume on the right; the
            // bottom row holds time, price and volume from the left with the amount on the right.
            wrap_11.AddChild(action_mode, Dock.Left);
            wrap_11.AddChild(DealVolumn, Dock.Right);

            wrap_12.AddChild(action_time, Dock.Left);
            wrap_12.AddChild(action_price, Dock.Left);
            wrap_12.AddChild(action_volumn, Dock.Left);
            wrap_12.AddChild(action_money, Dock.Right);

            maindock.AddChild(wrap_11, Dock.Top);
            maindock.AddChild(wrap_12, Dock.Bottom);

            border.Child = maindock;

            // Only the top edge is drawn, so stacked rows are separated by a single line.
            border.BorderThickness = new Thickness(0, 1, 0, 0);
            border.SetBorderBrushKey(BrushKeys.L2);

            Content = border;
        }
        /// <summary>
        /// isbuy picks the rise or fall colour for volume and amount. A zero volume means there is
        /// no record: with whereareyou true every field shows dashes, otherwise the row reads 无撤单
        /// with 0.00手 and the three detail fields hidden. Hidden keeps their space, so the layout
        /// does not shift. lastestPrice is the reference for the price colour.
        /// </summary>
        public void SetData(bool isbuy, double volume, DateTime time, double price, double money,double lastestPrice,bool whereareyou)
        {
            if (isbuy)
            {
                action_volumn.SetForegroundKey(BrushKeys.DataRise);
                action_money.SetForegroundKey(BrushKeys.DataRise); 
            }
            else
            {
                action_volumn.SetForegroundKey(BrushKeys.DataFall);
                action_money.SetForegroundKey(BrushKeys.DataFall); 

            }

            if (volume == 0)
            {

                if (whereareyou)
                {
                    action_time.Text = "----";
                    DealVolumn.Text = "--";
                    action_price.Text = "--";
                    action_volumn.Text = "--";
                    action_money.Text = "--";

                }
                
                else
                {
                    action_time.Text = "无撤单";
                    DealVolumn.Text = "0.00手";
                    action_price.Visibility = Visibility.Hidden;
                    action_volumn.Visibility = Visibility.Hidden;
                    action_money.Visibility = Visibility.Hidden;
                }

            }
            else
            {
                // Shows again the fields that an earlier zero-volume call may have hidden.
                action_price.Visibility = Visibility.Visible;
                action_volumn.Visibility = Visibility.Visible;
                action_money.Visibility = Visibility.Visible;
                DealVolumn.Text = Convert.ToString(volume) + "手";
                // "T" is the current culture's long time pattern.
                action_time.Text = time.ToString("T");
                action_price.Text = price.ToString("0.00");
                action_volumn.Text = Convert.ToString(volume) + "手";
                action_money.Text = BidData.StringNumber2(money,2);
                // The price colour is reset first, so an equal price stays neutral instead of
                // keeping the previous call's colour; a price above lastestPrice takes the rise
                // colour and one below takes the fall colour.
                action_price.SetForegroundKey(BrushKeys.C2);
                if (price > lastestPrice)
                {
                    action_price.SetForegroundKey(BrushKeys.DataRise);
                }else if(price < lastestPrice)
                {
                    action_price.SetForegroundKey((BrushKeys.DataFall));
                }
            }

        }
    }

}
