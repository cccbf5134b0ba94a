/*
 * Shows seven price levels and a text analysis for one chart tool, and reports which level row the
 * user picks. The constructor fills Run1 to Run7 once, and ModifyFenXi can later replace the Fenxi
 * text any number of times. Clicking Border1 to Border7 stores the digit that ends its name in
 * SelectIndex, copies it to the ISelexIndexAnalysis given to the constructor, and outlines only
 * that border.
 */
using System;
using Weldalio.DataVisualization.Interface;
using System.Linq;
using Weldalio.Business;
using Weldalio.DataModel.Business;
using Weldalio.DrawLineLib.Interfaces;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Weldalio.DrawLineLib
{
public partial class HuangjinFenge : UserControl, ISelexIndexAnalysis
{
    /// <summary>
    /// Receives every index picked here; the click handler calls it without a null check, so a null
    /// here makes a border click throw.
    /// </summary>
    ISelexIndexAnalysis selexIndexAnalysis = null;

    public HuangjinFenge(ISelexIndexAnalysis selex,double d100Price, double dBasePrice)
    {
        InitializeComponent();

        selexIndexAnalysis = selex;
        // Levels are laid from dBasePrice toward d100Price by the signed distance, so they always
        // fall between the two prices. Example: d100Price 20 and dBasePrice 10 give a =
        // 10, so Run2..Run6 read 18.09, 16.18, 15.00, 13.82, 11.91.
        double a = d100Price - dBasePrice;
        var d0618Price = a* 0.809+ dBasePrice;
        var d0382Price = a * 0.618 + dBasePrice;
        var dhALFPrice = a * 0.5 + dBasePrice;
        var dhALFbottomPrice = a * 0.382 + dBasePrice;
        var dbottomPrice = a * 0.191 + dBasePrice;
        Run1.Text = d100Price.ToString("F2");
        Run2.Text = d0618Price.ToString("F2");
        Run3.Text = d0382Price.ToString("F2");
        Run4.Text = dhALFPrice.ToString("F2");
        Run5.Text = dhALFbottomPrice.ToString("F2");
        Run6.Text = dbottomPrice.ToString("F2");
        Run7.Text = dBasePrice.ToString("F2");


    }
    public uint SelectIndex { get; set; }

    /// <summary>
    /// Both percentages are signed distances from nowPrice, so down is negative when zhicheng lies
    /// below it; a nowPrice of zero gives infinity or NaN rather than an exception. Example:
    /// nowPrice 10, zhicheng 9, yali 12 give up 20 and down -10; neither test below holds, so the
    /// last text is used.
    /// </summary>
    public void ModifyFenXi(double nowPrice, double zhicheng, double yali)
    {
        double up = (yali - nowPrice) / nowPrice * 100;
        double down = (zhicheng - nowPrice) / nowPrice * 100;

        // When yali is below nowPrice this branch wins, even if zhicheng is above nowPrice too.
        if (yali<nowPrice)
        {
            this.Fenxi.Text = "该股刚创出阶段历史新高，中期来看打开上升空间，暂无明显的压力位。上涨节奏寻找支撑，遇到有效支撑可以逢低关注。根据黄金比例分割线，目前支撑位在（" + zhicheng.ToString("F2") + "元）附近，距离支撑位还有" + down.ToString("F2") + "%的空间。\r\n";
        }
        else if (zhicheng>nowPrice)
        {
            this.Fenxi.Text = "该股刚创出阶段历史新低，中期来看存在一定风险。该股的支撑位在（" + zhicheng.ToString("F2") + "元）附近，但下跌节奏当中往往支撑位会显得格外脆弱，而压力位会更加突出，目前该股压力位在（" + yali.ToString("F2") + "元）附近，距离压力位有+" + up.ToString("F2") + "%的空间，如反弹至压力位附近不能有效突破，建议保持谨慎态度。\r\n";


        }
            else
        {
            this.Fenxi.Text = "该股目前压力位在（" + yali.ToString("F2") + "元）附近，上行空间还有+" + up.ToString("F2") + "%。该压力位附近如不能有效突破，可以考虑减仓卖出，锁定收益。而该股支撑位则在" + zhicheng.ToString("F2") + "元附近，距离支撑位有" + down.ToString("F2") + "%的空间。如回落在支撑位附近可以逢低关注。\r\n";
        }
    }



    private void TextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {

        BusinessServices.Services?.WindowsService?.ShowFeedbackWindow();
    }

    private void Button_Click(object sender, RoutedEventArgs e)
    {

    }

    private void Border_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {

        // Border names must end in one digit: Border3 gives 3, and a name with no trailing digit
        // makes uint.Parse throw.
        SelectIndex = uint.Parse((sender as Border).Name.Last().ToString()??"");
        selexIndexAnalysis.SelectIndex = uint.Parse((sender as Border).Name.Last().ToString()??"");

        // All seven outlines are cleared before the sender gets a 2-pixel one, so only the clicked
        // border stays outlined.
        Border1.BorderThickness = new Thickness(0);
        Border2.BorderThickness = new Thickness(0);
        Border3.BorderThickness = new Thickness(0);
        Border4.BorderThickness = new Thickness(0);
        Border5.BorderThickness = new Thickness(0);
        Border6.BorderThickness = new Thickness(0);
        Border7.BorderThickness = new Thickness(0);
        (sender as Border).BorderThickness = new Thickness(2);
    }
    public void HideFeedBack()
    {
        _feedBackBlock.Visibility = Visibility.Collapsed;
    }
}
}
