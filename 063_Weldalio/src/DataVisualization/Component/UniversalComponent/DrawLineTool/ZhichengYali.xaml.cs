/*
 * A WPF control for support and pressure lines, with a two-way selection where 1 means support and
 * 2 means pressure. The SelectIndex setter drives the UI, changing the border highlights and the
 * explanation text, and each border click sets this control's index and then the one on the
 * ISelexIndexAnalysis given to the constructor. ModifyFenXi picks one of four analysis paragraphs
 * from the current price and the two levels.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;

namespace Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool
{
    /// <summary>
    /// ZhichengYali.xaml 的交互逻辑
    /// </summary>
    public partial class ZhichengYali : UserControl, ISelexIndexAnalysis
    {

        /// <summary>
        /// Receives every selection made by the border clicks, keeping another component in step
        /// with this control.
        /// </summary>
        ISelexIndexAnalysis selexIndexAnalysis;

        public ZhichengYali(ISelexIndexAnalysis selex)
        {
            InitializeComponent();
            selexIndexAnalysis = selex;
        }

        private uint _selectindex;
        /// <summary>
        /// Setting 1 highlights the support border and shows its explanation, 2 does the same for
        /// pressure, and any other value clears both borders but leaves the last explanation text
        /// in place.
        /// </summary>
        public uint SelectIndex
        {
            get => _selectindex;
            set
            {
                _selectindex = value;
                switch (value)
                {
                    case 1:
                        YaliBorder.BorderThickness = new Thickness(0);
                        ZhichengBorder.BorderThickness = new Thickness(2);
                        Shuoming.Text = "根据股价历史走势，对前期谷点的判断结合筹码和波浪理论研发而成。 近期股价下跌可能达到前期反弹的起点支撑，易形成止跌回稳。";
                        break;
                    case 2:
                        YaliBorder.BorderThickness = new Thickness(2);
                        ZhichengBorder.BorderThickness = new Thickness(0);
                        Shuoming.Text = "根据股价历史走势，对前期峰点的判断结合筹码和波浪理论研发而成。 近期股价上升时可能遇到前期走势的压力，易引起反转下跌。";
                        break;
                    default:
                        YaliBorder.BorderThickness = new Thickness(0);
                        ZhichengBorder.BorderThickness = new Thickness(0);
                        break;
                }
            }

        }

        /// <summary>
        /// The pressure value below the price is checked before support above it, and the first
        /// match returns, so the percentages below are computed only when neither holds.
        /// </summary>
        public void ModifyFenXi(double nowPrice, double zhicheng, double yaLi)
        {
            //先判断当前位置是否突破压力位
            if (yaLi < nowPrice)//突破
            {
                // Breakout message; it quotes only the pressure level.
                Fenxi.Text = "该股目前压力位在（" + yaLi.ToString("F2") + "元）附近，近期股价整体在压力位上方运行，意味着该股突破压制，当前正处于较为强势的格局，短期建议可持乐观态度。\r\n";
                return;
            }
            //再判断是否凡破支撑
            if (zhicheng > nowPrice)//凡破支撑
            {
                // Breakdown message; support is quoted twice and no percentage is used.
                Fenxi.Text = "该股目前支撑位在（" + zhicheng.ToString("F2") + "元）附近，但近期股价跌破支撑位，意味着短期进入弱势格局，支撑位（" + zhicheng.ToString("F2") + "元）附近将逐步转变为压力，如不能有效站回此价位，后期应当持谨慎态度对待。\r\n";
                return;
            }
            //都没破
            var chazhiyali = ((yaLi - nowPrice) / nowPrice)*100;
            // Negative whenever support is below the price, e.g. price 10 and support 9 give
            // -10.00.
            var chazhizhicheng = ((zhicheng - nowPrice) / nowPrice)*100;

            // Compares distances by size, e.g. price 10, pressure 12 (+20) and support 9 (-10): 20
            // is at least 10, so the larger-upside message is shown; ties also go here.
            if (Math.Abs(chazhiyali)>=Math.Abs(chazhizhicheng))
            {
                Fenxi.Text = "该股距压力位（" + yaLi.ToString("F2") + "元）有+" + chazhiyali.ToString("F2") + "% 的上涨空间，距支撑位（" + zhicheng.ToString("F2") + "元）有" + chazhizhicheng.ToString("F2") + "% 的下跌空间。上涨空间大于下跌空间，持股的投资者建议在没有触及止损位的前提下，耐心持股；持币的投资者在盘中可以逢低积极参与，在止损位上方耐心持有。\r\n";
            }
            else
            {
                // Used when support is farther from the price than pressure is.
                Fenxi.Text = "该股距压力位（" + yaLi.ToString("F2") + "元）有+" + chazhiyali.ToString("F2") + "% 的上涨空间，距支撑位（" + zhicheng.ToString("F2") + "元）有" + chazhizhicheng.ToString("F2") + "% 的下跌空间。上涨空间小于下跌空间，持股的投资者建议注意及时止盈，锁定收益；持币的投资者在此位置不建议建仓，避免在高位套牢的风险。\r\n";

            }


        }

        private void TextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Opens the shared feedback window.
            Helpers.ShowFeedbackWindow();
        }

        private void ZhichengBorder_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Local selection is set first so the highlight and text update, then the index is
            // copied to the receiver.
            SelectIndex = 1;
            selexIndexAnalysis.SelectIndex = 1;
        }

        private void YaliBorder_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Same order as the support click, with index 2 for pressure.
            SelectIndex = 2;
            selexIndexAnalysis.SelectIndex = 2;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Collapses the feedback text block.
        /// </summary>
        public void HideFeedBack() => this._feedBackBlock.Visibility = System.Windows.Visibility.Collapsed;
    }
}
