/*
 * A WPF control that places five intermediate price levels, at fixed fractions 0.809, 0.618, 0.5,
 * 0.382 and 0.191 of the gap between a base price and a 100% price, and shows them with both ends
 * in seven text runs filled once by the constructor. ModifyFenXi writes an analysis paragraph
 * chosen by where the current price sits against the support and pressure values it is given.
 * Clicking one of seven borders selects it by index and copies that index to the
 * ISelexIndexAnalysis handed to the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;

namespace Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool
{
    /// <summary>
    /// HuangjinFenge.xaml 的交互逻辑
    /// </summary>
    public partial class HuangjinFenge : UserControl, ISelexIndexAnalysis
    {
        private Dictionary<uint, Border> Borders;
        /// <summary>
        /// Receives every selection made in this control, so another component can follow which
        /// level is chosen.
        /// </summary>
        private ISelexIndexAnalysis selexIndexAnalysis;

        public HuangjinFenge(ISelexIndexAnalysis selex,double d100Price, double dBasePrice)
        {
            InitializeComponent();
            selexIndexAnalysis = selex;

            // The signed gap keeps the levels between dBasePrice and d100Price, whichever is higher;
            // e.g. 20 and 10 give gap 10 and levels 18.09, 16.18, 15, 13.82, 11.91.
            var Gapdistance = d100Price - dBasePrice;//相差距离
            var Wujiu = Gapdistance * 0.809 + dBasePrice;
            var Liuba = Gapdistance * 0.618 + dBasePrice;
            var Wu = Gapdistance * 0.5 + dBasePrice;
            var Sanba = Gapdistance * 0.382 + dBasePrice;
            var Yijiu = Gapdistance * 0.191 + dBasePrice;
            // Runs go from the 100% price in Run1 down to the base price in Run7, each with two
            // decimals.
            Run1.Text = d100Price.ToString("F2");
            Run2.Text = Wujiu.ToString("F2");
            Run3.Text = Liuba.ToString("F2");
            Run4.Text = Wu.ToString("F2");
            Run5.Text = Sanba.ToString("F2");
            Run6.Text = Yijiu.ToString("F2");
            Run7.Text = dBasePrice.ToString("F2");
        }
        private uint _selectindex;
        public uint SelectIndex { get => _selectindex; set => _selectindex = value; }


        public void ModifyFenXi(double nowPrice, double zhicheng, double yali)
        {
            // Both percentages are taken relative to nowPrice, e.g. nowPrice 10, yali 12 and
            // zhicheng 9 give +20.00 and -10.00; a nowPrice of zero yields infinity or NaN in
            // double arithmetic.
            var yalicha = ((yali - nowPrice) / nowPrice)*100;
            var zhichengcha = ((zhicheng - nowPrice) / nowPrice)*100;

            // Pressure below the price is tested first and returns, so a case meeting both tests
            // gets this message, which cites only the support distance.
            if (yali<nowPrice)
            {
                Fenxi.Text = "该股刚创出阶段历史新高，中期来看打开上升空间，暂无明显的压力位。上涨节奏寻找支撑，遇到有效支撑可以逢低关注。根据黄金比例分割线，目前支撑位在（" + zhicheng.ToString("F2") + "元）附近，距离支撑位还有" + zhichengcha.ToString("F2") + "%的空间。\r\n";
                return;
            }
            // Reached only when yali is at or above nowPrice.
            if (zhicheng> nowPrice)
            {
                Fenxi.Text = "该股刚创出阶段历史新低，中期来看存在一定风险。该股的支撑位在（" + zhicheng.ToString("F2") + "元）附近，但下跌节奏当中往往支撑位会显得格外脆弱，而压力位会更加突出，目前该股压力位在（" + yali.ToString("F2") + "元）附近，距离压力位有+" + yalicha.ToString("F2") + "%的空间，如反弹至压力位附近不能有效突破，建议保持谨慎态度。\r\n";
                return;

            }
            // Both lie on either side of (or at) nowPrice here, so both percentages are quoted.
            Fenxi.Text = "该股目前压力位在（" + yali.ToString("F2") + "元）附近，上行空间还有+" + yalicha.ToString("F2") + "%。该压力位附近如不能有效突破，可以考虑减仓卖出，锁定收益。而该股支撑位则在" + zhicheng.ToString("F2") + "元附近，距离支撑位有" + zhichengcha.ToString("F2") + "%的空间。如回落在支撑位附近可以逢低关注。\r\n";

        }


        private void TextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Opens the shared feedback window.
            Helpers.ShowFeedbackWindow();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {

        }

        private void Border_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The index is the last character of the border's name, so Border1 to Border7 give 1
            // to 7; a name not ending in a digit makes uint.Parse throw.
            SelectIndex = uint.Parse((sender as Border).Name.Last().ToString());
            selexIndexAnalysis.SelectIndex = uint.Parse((sender as Border).Name.Last().ToString());

            // All seven borders are cleared before the clicked one is thickened, keeping exactly
            // one highlighted.
            Border1.BorderThickness = new Thickness(0);
            Border2.BorderThickness = new Thickness(0);
            Border3.BorderThickness = new Thickness(0);
            Border4.BorderThickness = new Thickness(0);
            Border5.BorderThickness = new Thickness(0);
            Border6.BorderThickness = new Thickness(0);
            Border7.BorderThickness = new Thickness(0);

            (sender as Border).BorderThickness = new Thickness(2);

        }

        /// <summary>
        /// Collapses the feedback text block.
        /// </summary>
        public void HideFeedBack() => this._feedBackBlock.Visibility = System.Windows.Visibility.Collapsed;
    }
}
