/*
 * Shows a total traded volume and its split into two parts in two rows under a top border. The
 * constructor creates the elements and calls CreateDefaultLayout to give them default text, fixed
 * colours and their place in the tree. SetData then rewrites only the text, and CatchReqException
 * resets it to dashes after a failed request.
 */
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Windows.Controls;
using System.Windows;

namespace Weldalio.Widgets
{
    /// <summary>
    /// 成交量及主动/被动成交明细面板
    /// </summary>
    public class Level3_show: UserControl
    {
        Border border;
        DockPanel wrap_11;
        DockPanel wrap_12;
        DockPanel maindock;
        TextBlock dealblock;
        TextBlock dealvolum;
        TextBlock active;
        TextBlock passive;
        public Level3_show()
        {
            border = new Border() {Margin = new Thickness(10, 0, 10, 0), Padding = new Thickness(10, 0, 10, 0)};

            // Both rows use the same 2.5-unit vertical margin.
            wrap_11 = new DockPanel() {Margin = new Thickness(0, 2.5, 0, 2.5)};
            wrap_12 = new DockPanel() {Margin = new Thickness(0, 2.5, 0, 2.5)};

            maindock = new DockPanel();
            dealblock = new TextBlock() { TextAlignment = TextAlignment.Left ,Padding = new Thickness(0)};
            dealvolum = new TextBlock() { TextAlignment = TextAlignment.Center, Padding = new Thickness(0) };

            active = new TextBlock() { TextAlignment = TextAlignment.Left, Padding = new Thickness(0) };
            passive = new TextBlock() { TextAlignment = TextAlignment.Center, Padding = new Thickness(0) };
            CreateDefaultLayout();
            Content = border;
        }
        /// <summary>
        /// Called once by the constructor. The first detail row is fixed to the rise colour and the
        /// second to the fall colour, and neither SetData nor CatchReqException changes those
        /// colours afterwards.
        /// </summary>
        public void CreateDefaultLayout()
        {
            dealblock.Text = "成交";
            dealblock.SetForegroundKey(BrushKeys.C1);
            dealblock.SetFontSizeKey(FontKeys.Smaller);

            dealvolum.Text = "0.00手";
            dealvolum.SetForegroundKey(BrushKeys.C1);
            dealvolum.SetFontSizeKey(FontKeys.Smaller);

            active.Text = "主动买：0.00手";
            active.SetForegroundKey(BrushKeys.DataRise);
            active.SetFontSizeKey(FontKeys.Smaller);

            passive.Text = "被动买：0.00手";
            passive.SetForegroundKey(BrushKeys.DataFall);
            passive.SetFontSizeKey(FontKeys.Smaller);

            wrap_11.AddChild(dealblock, Dock.Left);
            wrap_11.AddChild(dealvolum, Dock.Right);

            wrap_12.AddChild(active, Dock.Left);
            wrap_12.AddChild(passive, Dock.Right);

            maindock.AddChild(wrap_11,Dock.Top);
            maindock.AddChild(wrap_12,Dock.Bottom);


            border.BorderThickness = new Thickness(0,1,0,0);
            border.SetBorderBrushKey(BrushKeys.L2);

            border.Child = maindock;
        }

        /// <summary>
        /// 查询报错后，应当填入默认值防止出错
        /// </summary>
        public void CatchReqException()
        {
            // Uses a different label format from SetData, and does not depend on buy or sell, so a
            // later SetData call fully replaces these texts.
            dealblock.Text = "成交";
            dealvolum.Text = "--手";
            active.Text = "主动-:--手";
            passive.Text = "被动-:--手";
        }

        /// <summary>
        /// 设置一个固定面板的数据
        /// </summary>
        /// <param name="isBuy"></param>
        /// <param name="activeVolume"></param>
        /// <param name="activemoney"></param>
        /// <param name="passiveVolume"></param>
        /// <param name="passivemoney"></param>
        public void SetData(bool isBuy, double activeVolume, double activemoney, double passiveVolume, double passivemoney)
        {
            // For sell, the first row is labelled 被动卖 and shows activeVolume, while the second is
            // labelled 主动卖 and shows passiveVolume; for buy they read 主动买 and 被动买. Amounts are
            // formatted by BidData.StringNumber with two digits.
            if (!isBuy)
            {
                active.Text = "被动卖:" + Convert.ToString(activeVolume) + "手(" + BidData.StringNumber(activemoney,2) + ")";
                passive.Text = "主动卖:" + Convert.ToString(passiveVolume) + "手(" + BidData.StringNumber(passivemoney, 2) + ")";
            }
            else
            {
                active.Text = "主动买:" + Convert.ToString(activeVolume) + "手(" + BidData.StringNumber(activemoney, 2) + ")";
                passive.Text = "被动买:" + Convert.ToString(passiveVolume) + "手(" + BidData.StringNumber(passivemoney, 2) + ")";
            }
            
            // A zero total would print as "0", so ".00" is appended to match the default "0.00手";
            // other totals use default double formatting, so 12.5 + 3 gives "15.5手".
            dealvolum.Text = (activeVolume + passiveVolume) == 0 ? Convert.ToString(activeVolume + passiveVolume) + ".00手" : Convert.ToString(activeVolume + passiveVolume) + "手";
        }
    }
}
