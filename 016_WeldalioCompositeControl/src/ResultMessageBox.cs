/*
 * Round count badge for alert results, placed near its parent's top-left corner and sized by
 * SetVisable from the result count. The constructor applies Warn.ResultCount once, so later counts
 * must be pushed through SetVisable.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Animation;
using Jalsavan.Sdk;
using Weldalio.UI;


using TextBlockExtension = Weldalio.UI.Controls.TextBlockExtension;
using BorderExtension = Weldalio.UI.Controls.BorderExtension;
namespace Weldalio.CompositeControl
{
#region 结果消息框
public class ResultMessageBox : UserControl		
    {
        public Label Tip = new Label 
	               {

                       Background = Theme.Brushes[BrushKeys.DataRise],
                       HorizontalContentAlignment= HorizontalAlignment.Center,
                       VerticalContentAlignment = VerticalAlignment.Center,
                       FontSize=12,
                       Padding=new Thickness (0,0,0,0)

	               };
	    public Border Tipborder = new Border
               {  
                   Height =16,
                   Width =16,
               
               };
        Brush brush_rise = Weldalio.UI.Theme.Brushes[BrushKeys.DataRise];
	    private EllipseGeometry SmallEllipse = new EllipseGeometry(new Point(8,8), 8, 8);
	    private EllipseGeometry BigEllipse = new EllipseGeometry(new Point(15, 15), 15,10);
        public ResultMessageBox()
        {
            Tipborder.Child = Tip;
            this.HorizontalAlignment = HorizontalAlignment.Left;
            this.VerticalAlignment = VerticalAlignment.Top;
            // The negative top margin lifts the badge above its slot, and z-index 10 draws it over
            // siblings with a lower z-index.
            this.Margin = new Thickness(130, -10, 0, 0);
            Panel.SetZIndex(this, 10);
            this.Content = Tipborder;
            SetVisable(Warn.ResultCount);
        }
        public void SetVisable(long count)
        {
            
            if (count > 0)
                this.Visibility = Visibility.Visible;                      //当结果数大于零时，显示结果框
            else
                this.Visibility=Visibility.Collapsed;                     //当结果数等于零时，隐藏结果框
            // Counts of 100 or more switch to a 30x30 border clipped to a 15 by 10 ellipse and
            // show "99+"; for example, 150 shows "99+" while 42 shows "42".
            if (count > 99)
            {
                Tipborder.Width = 30;
                Tipborder.Height = 30;
                Tipborder.Clip = BigEllipse;
                Tip.VerticalContentAlignment = VerticalAlignment.Center; 
                Tip.Content = "99+";
            }
            else
            {
                Tipborder.Width = 16;
                Tipborder.Height = 16;
                // Circle of radius 8 centred in the 16x16 border; a count of 0 still sets the text
                // "0" even though the badge is collapsed.
                Tipborder.Clip = SmallEllipse;
                Tip.VerticalContentAlignment = VerticalAlignment.Top; 
                Tip.Content = count.ToString();
            }
        }
    }
    #endregion 结果消息框
}
