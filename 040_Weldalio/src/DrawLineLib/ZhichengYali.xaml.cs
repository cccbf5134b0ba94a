/*
 * Shows an explanation and a text analysis for a two-choice chart tool and keeps the choice in
 * step with another ISelexIndexAnalysis. Clicking ZhichengBorder or YaliBorder sets SelectIndex
 * here to 1 or 2, which outlines that border and fills Shuoming, and passes the same number to the
 * object given to the constructor. ModifyFenXi is called separately and replaces the Fenxi text
 * from the current price, zhicheng and yaLi.
 */
using System;
using Weldalio.DataVisualization.Interface;
using Weldalio.Business;
using Weldalio.DataModel.Business;
using Weldalio.DrawLineLib.Interfaces;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Weldalio.DrawLineLib
{
    public partial class ZhichengYali : UserControl,ISelexIndexAnalysis
    {
        /// <summary>
        /// Target for the index picked by a click; both click handlers call it without a null
        /// check, so a null here makes either click throw.
        /// </summary>
        ISelexIndexAnalysis selexIndexAnalysis = null;
        private uint _selectindex;

        public ZhichengYali(ISelexIndexAnalysis selex)
        {
            InitializeComponent();

            selexIndexAnalysis = selex;
        }
        public uint SelectIndex
        {
            get => _selectindex;
            // Setting the index from code gives the same outline and text as a click, because the
            // click handlers go through this setter.
            set
            {
                _selectindex = value;

                if (value == 1)
                {
                    this.YaliBorder.BorderThickness = new Thickness(0);
                    this.ZhichengBorder.BorderThickness = new Thickness(2);
                    this.Shuoming.Text = "根据股价历史走势，对前期谷点的判断结合筹码和波浪理论研发而成。 近期股价下跌可能达到前期反弹的起点支撑，易形成止跌回稳。";

                }
                else if (value == 2)
                {
                    this.YaliBorder.BorderThickness = new Thickness(2);
                    this.ZhichengBorder.BorderThickness = new Thickness(0);
                    this.Shuoming.Text = "根据股价历史走势，对前期峰点的判断结合筹码和波浪理论研发而成。 近期股价上升时可能遇到前期走势的压力，易引起反转下跌。";

                }
                else
                {
                    // Any value other than 1 or 2, including 0, clears both outlines but leaves
                    // the last Shuoming text in place.
                    this.YaliBorder.BorderThickness = new Thickness(0);
                    this.ZhichengBorder.BorderThickness = new Thickness(0);

                }

            }
        }

        /// <summary>
        /// The first two branches check yaLi against nowPrice and zhicheng against nowPrice, and
        /// the first wins if both hold; the percentage split runs only when nowPrice lies between
        /// them.
        /// </summary>
        public void ModifyFenXi(double nowPrice, double zhicheng, double yaLi)
        {         
            if (yaLi < nowPrice)
            {
                this.Fenxi.Text = "该股目前压力位在（" + yaLi.ToString("F2") + "元）附近，近期股价整体在压力位上方运行，意味着该股突破压制，当前正处于较为强势的格局，短期建议可持乐观态度。\r\n";
            }
            else if (zhicheng > nowPrice)
            {
                this.Fenxi.Text = "该股目前支撑位在（" + zhicheng.ToString("F2") + "元）附近，但近期股价跌破支撑位，意味着短期进入弱势格局，支撑位（" + zhicheng.ToString("F2") + "元）附近将逐步转变为压力，如不能有效站回此价位，后期应当持谨慎态度对待。\r\n";
            }
            else
            {
                // Here nowPrice lies between zhicheng and yaLi, so up is zero or positive and down
                // zero or negative; a zero nowPrice gives infinity or NaN.
                double up = (yaLi - nowPrice) / nowPrice *100;
                double down = (zhicheng - nowPrice) / nowPrice*100;

                // Magnitudes are compared because down is negative, and a tie picks the first
                // text. Example: nowPrice 10, yaLi 11, zhicheng 8 give up 10 and down -20, so the
                // second text is shown.
                if (Math.Abs(up) >= Math.Abs(down))
                {
                    this.Fenxi.Text = "该股距压力位（" + yaLi.ToString("F2") + "元）有+" + up.ToString("F2") + "% 的上涨空间，距支撑位（" + zhicheng.ToString("F2") + "元）有" + down.ToString("F2") + "% 的下跌空间。上涨空间大于下跌空间，持股的投资者建议在没有触及止损位的前提下，耐心持股；持币的投资者在盘中可以逢低积极参与，在止损位上方耐心持有。\r\n";
                }
                else
                {
                    this.Fenxi.Text = "该股距压力位（" + yaLi.ToString("F2") + "元）有+" + up.ToString("F2") + "% 的上涨空间，距支撑位（" + zhicheng.ToString("F2") + "元）有" + down.ToString("F2") + "% 的下跌空间。上涨空间小于下跌空间，持股的投资者建议注意及时止盈，锁定收益；持币的投资者在此位置不建议建仓，避免在高位套牢的风险。\r\n";
                }

            }
        }

        private void TextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

            BusinessServices.Services?.WindowsService?.ShowFeedbackWindow();
        }

        /// <summary>
        /// Each click handler sets the local index first and then forwards the same number, so both
        /// sides hold 1 after ZhichengBorder and 2 after YaliBorder.
        /// </summary>
        private void ZhichengBorder_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.SelectIndex = 1;

            selexIndexAnalysis.SelectIndex = 1;
        }

        private void YaliBorder_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.SelectIndex = 2;
            selexIndexAnalysis.SelectIndex = 2;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {

        }
        /// <summary>
        /// Collapsed also takes the feedback block out of layout, not just out of view.
        /// </summary>
        public void HideFeedBack()
        {
            _feedBackBlock.Visibility = Visibility.Collapsed;
        }
    }
}
