/*
 * Builds a vertical sidebar of eight fixed-label buttons stacked in a StackPanel that becomes the
 * control's whole content; no click handling is attached here.
 */
using Weldalio.UI;
using Weldalio.UI.Controls;
using System.Windows;
using System.Windows.Controls;
using Button = System.Windows.Controls.Button;

namespace Product.Voyager.TitleBar
{
    class ClassicSideBar : UserControl
    {
        /// <summary>
        /// Labels put a newline between characters so each caption reads top to bottom in the
        /// narrow bar, and the 4-unit padding keeps the text off the button edges.
        /// </summary>
        Button app_center_button = new Button() { Padding = new Thickness(4d), Content = "应\n用" };
        Button trend_button = new Button() { Padding = new Thickness(4d), Content = "分\n时\n图" };
        Button candle_button = new Button() { Padding = new Thickness(4d), Content = "K\n线\n图" };
        Button f10_button = new Button() { Padding = new Thickness(4d), Content = "个\n股\n资\n料" };
        Button favourite_button = new Button() { Padding = new Thickness(4d), Content = "自\n选\n股" };
        Button rank_button = new Button() { Padding = new Thickness(4d), Content = "综\n合\n排\n名" };
        Button diagnostic_button = new Button() { Padding = new Thickness(4d), Content = "牛\n叉\n诊\n股" };
        Button super_trend_button = new Button() { Padding = new Thickness(4d), Content = "超\n级\n盘\n口" };

        public ClassicSideBar()
        {
            // The order of the Add calls below is the top-to-bottom order of the buttons.
            StackPanel btns = new StackPanel() { Orientation = Orientation.Vertical };
            btns.Children.Add(app_center_button);
            btns.Children.Add(trend_button);
            btns.Children.Add(candle_button);
            btns.Children.Add(f10_button);
            btns.Children.Add(favourite_button);
            btns.Children.Add(rank_button);
            btns.Children.Add(diagnostic_button);
            btns.Children.Add(super_trend_button);

            this.Content = btns;
        }
    }
}
