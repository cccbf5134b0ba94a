/*
 * Draws a small pie chart of three volume shares on a canvas, with a percentage label inside each
 * slice that is large enough. SetData turns the three volumes into fractions of the total, queues
 * them in ascending order and hands the queue to Plot. Plot pops the slices smallest first and
 * keeps a running fraction and the end point of the previous polygon, so each slice starts where
 * the last one stopped. CalPoint builds each slice polygon by walking the circle in half-unit
 * steps of y, and CalMiddlePoint places its label. A slice holding the whole total is drawn as a
 * filled ellipse instead.
 */
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;

namespace Weldalio.Widgets
{
    /// <summary>
    /// 绘制扇形图对象
    /// </summary>
    public class ArcPanel : UserControl
    {
        Canvas canvas = new Canvas { };
        /// <summary>
        /// Full-circle shape, 70 units across; every canvas clear removes it, and Plot adds it back
        /// only when a single slice takes the whole total.
        /// </summary>
        Ellipse arc_panel = new Ellipse() { Height = 70, Width = 70 };

        /// <summary>
        /// r控制面积
        /// 这里给出扇形外圆半径
        /// </summary>
        double r = 0;

        /// <summary>
        /// Smallest fraction a slice is drawn with: any share that rounds to 0.03 or less is drawn
        /// as a 3% wedge so it stays visible, while its label and the running angle still use the
        /// real share.
        /// </summary>
        double DefaultMinPerc = 0.03;

        public ArcPanel()
        {
            // 用一个canvas包裹住
            Content = canvas;
            Margin = new Thickness(0, 10, 0, 0);
            canvas.Children.Add(arc_panel);
            Canvas.SetLeft(arc_panel, 0);
            Canvas.SetRight(arc_panel, 0);
            // Integer division gives 35, the radius that matches the 70-wide ellipse; CalPoint and
            // all label positions are measured from this value.
            r =  70/2;
        }

        public void SetData(double QueueVolume,double TicksVolume,double Volume,double CancelVolume,bool isBuy) {
            if (!IsVisible) { 
                Visibility = Visibility.Visible;
            }

            BidData.mainPanel.arc_panel.Visibility = Visibility.Visible;

            // Removes the previous slices, labels and the ellipse, so each call redraws from
            // scratch.
            canvas.Children.Clear();
            // Each rate is a share of Volume; a zero Volume gives zero shares, so nothing is
            // drawn.
            double CancleRates = Volume == 0 ? 0 : TicksVolume * 1.0 / Volume;
            double QueueRates = Volume == 0 ? 0 : QueueVolume * 1.0 / Volume;
            double ActionRates = Volume == 0 ? 0 : CancelVolume * 1.0 / Volume;
            //百分比0.4%就看不出来，这里采取预设大头法
            //大差异样本，分布不均的情况很难处理
  
            SortedQueueByPercent I0 = new SortedQueueByPercent();
            // Buy and sell only change brushes: the first share uses the rise or fall colour, the
            // queued share red or green, and the cancel share gray in both. The third constructor
            // argument flags a zero share. Push order does not matter because the queue re-sorts
            // by share.
            if (isBuy)
            {
                I0.OrderPush(new ArcDataStruct("成交", CancleRates, CancleRates == 0, BrushKeys.DataRise));
                I0.OrderPush(new ArcDataStruct("排队", QueueRates, QueueRates == 0, BrushKeys.Red4));
                I0.OrderPush(new ArcDataStruct("撤单", ActionRates, ActionRates == 0, BrushKeys.Gray4));
            }
            else
            {
                I0.OrderPush(new ArcDataStruct("成交", CancleRates, CancleRates == 0, BrushKeys.DataFall));
                I0.OrderPush(new ArcDataStruct("排队", QueueRates, QueueRates == 0, BrushKeys.Green4));
                I0.OrderPush(new ArcDataStruct("撤单", ActionRates, ActionRates == 0, BrushKeys.Gray4));
            }
            // Example: Volume 200 with TicksVolume 100, QueueVolume 60 and CancelVolume 40 gives
            // shares 0.5, 0.3 and 0.2, which Plot draws as 0.2, then 0.3, then 0.5, the last one
            // closing the circle back at the top.
            Plot(I0);
        }


        public void MakeTableTag(double text, double left, double top)
        {
            // Skips the label when the position is NaN, which CalMiddlePoint returns when the
            // rounded running total is not 0 or 1, and for shares under 0.2, so slices below 20%
            // carry no text.
            if (double.IsNaN(left) || double.IsNaN(top) || text < 0.2)
            {
                return;
            }

            int width = 40;
            int height = 16;

            Label TableTag = new Label()
            {
                Height = height,
                Width = width,
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Center

            };
            // Rounds to two decimals before scaling, so a share of 0.254 becomes 0.25 and shows as
            // "25%".
            TableTag.Content = Convert.ToString(Math.Round(text,2)*100)+"%";
            TableTag.SetForegroundKey(BrushKeys.C1);
            TableTag.SetResourceReference(Label.FontSizeProperty, FontKeys.Smallest);

            // Subtracting half of the 40×16 size centres the label on the given point.
            Canvas.SetLeft(TableTag, left - TableTag.Width / 2);
            Canvas.SetTop(TableTag, top - TableTag.Height / 2);
            canvas.Children.Add(TableTag);
        }

        /// <summary>
        /// 绘制
        /// </summary>
        /// <param name="itemcollec"></param>
        public void Plot(SortedQueueByPercent itemcollec)
        {
            //必须保证百分比占比是从小到大的，因为不完整弧线绘制时需要依赖最后一个点
            //由于输入格式问题
            Point StartPoint = new Point(0, -r);
            // Running fraction of the circle already drawn. CalMiddlePoint reads it before it is
            // advanced, and CalPoint uses it to find each slice's end angle. The start point (0,
            // -r) is the top of the circle because each polygon is placed with its origin at
            // canvas point (r, r), the centre, and y grows downward.
            double theataFor = 0;

            // Pops the smallest share first; zero shares are skipped without moving the start
            // point or the running total.
            while (itemcollec.GetLength() > 0) {

                ArcDataStruct item = itemcollec.Pop();

                // Exact comparison: only a share of exactly 1 takes this path. Any zero shares
                // sort ahead of it and have already been skipped, so the ellipse is filled,
                // labelled at the centre, and drawing stops.
                if (item.percent == 1d)
                {
                    // 全是一种的情况
                    arc_panel.SetResourceReference(Ellipse.FillProperty, item.Brushkey);
                    canvas.Children.Add(arc_panel);
                    Canvas.SetLeft(arc_panel, 0);
                    Canvas.SetTop(arc_panel, 0);
                    MakeTableTag(item.percent, r, r);
                    return;
                }
                else if (item.percent != 0)
                {
                    Polygon myPolygon = new Polygon();
                    PointCollection pctc = new PointCollection();
                    // The last argument is true when the queue is now empty, which tells CalPoint
                    // that this slice must close the circle.
                    if(Math.Round(item.percent, 2) <= DefaultMinPerc) pctc = CalPoint(DefaultMinPerc, 0, 0, r, StartPoint, theataFor, itemcollec.GetLength() == 0);
                    else pctc = CalPoint(item.percent, 0, 0, r, StartPoint, theataFor, itemcollec.GetLength() == 0);
                    Point MiddlePoint = CalMiddlePoint(item.percent, theataFor);
                    theataFor = theataFor + item.percent;

                    myPolygon.Points = pctc;
                    myPolygon.SetResourceReference(Polygon.FillProperty, item.Brushkey);
                    canvas.Children.Add(myPolygon);
                    Canvas.SetLeft(myPolygon, r);
                    Canvas.SetTop(myPolygon, r);
                    MakeTableTag(item.percent, r + MiddlePoint.X, r + MiddlePoint.Y);
                    // The next slice starts from this polygon's final arc point, so any gap or
                    // overlap here carries into every later slice.
                    StartPoint = pctc.Last();
                }
            }
        }


        /// <summary>
        /// Places a label halfway out along the slice's middle angle, measured clockwise from the
        /// top: x = r/2·sin and y = −r/2·cos. Convert.ToInt32 rounds the end fraction to the
        /// nearest integer, so the two branches cover results 0 and 1 with the same formula, and
        /// anything else returns NaN, which MakeTableTag ignores. Example: with a running total of
        /// 0.2 and a share of 0.3, the angle is 0.35 of a turn, the point is about (14.2, 10.3),
        /// and the label lands at about (49.2, 45.3).
        /// </summary>
        public Point CalMiddlePoint(double cur_theata,double theataSum) {
            int IntSum = Convert.ToInt32(theataSum + cur_theata);
            if (IntSum <= 0.5)
            {
                return new Point(r / 2 * Math.Sin(2 * Math.PI * (theataSum + cur_theata / 2)), -r / 2 * Math.Cos(2 * Math.PI * (theataSum + cur_theata / 2)));
            }
            else if (IntSum > 0.5 && IntSum <= 1)
            {
                return new Point(r / 2 * Math.Sin(2 * Math.PI * (theataSum + cur_theata / 2)), -r / 2 * Math.Cos(2 * Math.PI * (theataSum + cur_theata / 2)));
            }
            return new Point( double.NaN, double.NaN);
        }


        /// <summary>
        /// Returns the wedge polygon: the centre (x, y), the start point, then arc points found by
        /// stepping y by 0.5 and taking x = ±√(r²−y²), positive on the right half and negative on
        /// the left. Example: a first slice of 0.25 from the top with r = 35 has an end y that
        /// rounds to 0, so y runs from −35 to 0, adding 71 points that finish at (35, 0).
        /// </summary>
        public PointCollection CalPoint(double percent, int x, int y, double r, Point startPoint, double TheataFor,bool flag)
        {
            PointCollection pctc = new PointCollection();
            Point p2;
            Point p3;
            double p2x, p2y, p3y;
            p2 = new Point(x, y);
            // 极素函数图像
            double theata = 2 * Math.PI * (percent);

            pctc.Add(p2);
            pctc.Add(startPoint);

            double finp3y;
            finp3y = r * Math.Cos(theata + TheataFor * 2 * Math.PI);


            // Negated because y grows downward, so an end at the top gives −r and one at the
            // bottom gives +r; rounding makes arcs stop on the whole-unit y nearest the true end.
            int intfinp3y = Convert.ToInt32(-finp3y);
            // 此处需注意如果为一个圆会影响左右平衡
            if (percent + TheataFor > 0.5)
            {
                // 左边部分有两种情形
                if (flag)
                {
                    // 处于最后一个,则绘制闭合曲线
                    if (percent > 0.5)
                    {

                        // Last slice larger than half a turn: trace down the right side from the
                        // start to the bottom (y = r), then up the left side to the end y.
                        for (p3y = startPoint.Y; p3y <= r; p3y = p3y + 0.5)
                        {
                            p2x = 1 * Math.Abs(Math.Sqrt(r * r - p3y * p3y));
                            p3 = new Point(p2x, p3y);
                            pctc.Add(p3);
                        }

                        for (p2y = r; p2y >= intfinp3y; p2y = p2y - 0.5)
                        {
                            p2x = -1 * Math.Abs(Math.Sqrt(r * r - p2y * p2y));
                            p3 = new Point(p2x, p2y);
                            pctc.Add(p3);
                        }
                    }
                    else
                    {
                        // Last slice of half a turn or less: the start is taken to lie on the left
                        // half already, so only the left arc is traced, upward as y falls to the
                        // end y.
                        for (p3y = startPoint.Y; p3y >= intfinp3y; p3y = p3y - 0.5)
                        {
                            p2x = -1 * Math.Abs(Math.Sqrt(r * r - p3y * p3y));
                            p3 = new Point(p2x, p3y);
                            pctc.Add(p3);
                        }
                    }

                }
                else
                {
                    // 绘制正常曲线
                    for (p3y = startPoint.Y; p3y <= r; p3y = p3y + 0.5)
                    {
                        // A slice that is not last but ends past the half turn takes the same
                        // right-then-left path as a large last slice.
                        p2x = 1 * Math.Abs(Math.Sqrt(r * r - p3y * p3y));
                        p3 = new Point(p2x, p3y);
                        pctc.Add(p3);
                    }

                    for (p2y = r; p2y >= intfinp3y; p2y = p2y - 0.5)
                    {
                        p2x = -1 * Math.Abs(Math.Sqrt(r * r - p2y * p2y));
                        p3 = new Point(p2x, p2y);
                        pctc.Add(p3);
                    }
                }
            }
            else
            {
                //右边绘图
                for (p2y = startPoint.Y; p2y <= intfinp3y; p2y = p2y + 0.5)
                {
                    // The slice ends within the right half, so the right side is traced downward
                    // from the start to the end y.
                    p2x = Math.Abs(Math.Sqrt(r * r - p2y * p2y));
                    p3 = new Point(p2x, p2y);
                    pctc.Add(p3);
                }
            }
            return pctc;
        }

    }


}
