/*
 * Draws a bar of width Length and height Altitude, split into adjoining slanted quadrilaterals.
 * There is one segment per positive percentage, filled with the theme brush paired with it and
 * labelled with its value. Init places the DockPanel and hooks SizeChanged. Every rebuild, whether
 * from a size change, UpdateUI or a theme change, clears the panel and runs
 * MakeVerticalControlVer. That method derives the slant offset from Altitude and Angle, asks
 * Calc_X for each segment's width (Calc_X carries a running length and a flag between calls), then
 * builds the polygon's corners and a label.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.UI.Controls;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Shapes;
using Weldalio.UI;
using System.Windows.Controls;
using System.Windows.Media;
namespace Weldalio.Widgets
{
    public class IrregularityQuadrilateral : UserControl, INewThemeColorChangedInterface
    {
        DockPanel dock = new DockPanel();
        List<int> _perc = new List<int>();
        private List<int> Percents
        {
            get
            {
                return _perc;
            }
            set
            {
                // The setter appends rather than replaces. Each positive value is added together
                // with the brush key at the same index in _brushes, so Percents and Brushesss stay
                // index-aligned, and zero or negative entries are dropped from both. _brushes
                // needs at least as many entries as value.
                for (int i = 0; i < value.Count; i++)
                {
                    if (value[i] > 0)
                    {
                        Brushesss.Add(_brushes[i]);
                        _perc.Add(value[i]);
                    }
                }
            }
        }
        public List<string> _brushes { get; set; }
        public List<string> Brushesss = new List<string>();
        /// <summary>
        /// 短边与长边的夹角
        /// </summary>
        public double Angle;
        private double length;
        /// <summary>
        /// 长边长 ：除去边界剩余的长度
        /// </summary>
        public double Length
        {
            get
            {
                return length;
            }
            set
            {
                length = value;
                // The panel's width and height follow Length and Altitude, so these setters size
                // the drawing area the segments must fill.
                dock.Width = length;
            }
        }
        private double altitude;
        /// <summary>
        /// 短边长
        /// </summary>
        public double Altitude
        {
            get
            {
                return altitude;
            }
            set
            {
                altitude = value;
                dock.Height = altitude;
            }
        }
        /// <summary>
        /// 初始化Visual
        /// </summary>
        public void Init()
        {

            this.Margin = new Thickness(4, 0, 4, 0);
            this.Content = dock;
            this.SizeChanged += (sender, e) =>
            {
                // MakeVerticalControlVer only adds children, so without clearing first each resize
                // would stack a second set of polygons and labels.
                dock.Children.Clear();
                MakeVerticalControlVer();
            };
        }

        void MakeVerticalControlVer()
        {
            bool isNoBorder = false;
            double borders = 0;
            // Horizontal run of each slanted edge across the full height, with Angle in radians.
            // Example: Altitude 20 and Angle π/4 give delta_x 20.
            double delta_x = Altitude / Math.Tan(Angle);
            // A single segment needs no slant: the whole panel takes its brush and the label sits
            // at offset 0.
            if (Percents.Count == 1)
            {
                dock.SetBackgroundKey(Brushesss.First());
                CreateLabelContext(Percents.First(), 0);
                return;
            }
            Point startPoint = new Point(0, 0);
            for (int i = 0; i < Percents.Count; i++)
            {
                if (Percents[i] > 0)
                {
                    // isNoBorder and borders start fresh on each rebuild and carry state from one
                    // Calc_X call to the next. The share is this value over the sum; for example,
                    // 30 of a total of 100 gives 0.3.
                    double x = Calc_X(i, delta_x, (Percents[i] * 1.0 / Percents.Sum()), ref isNoBorder, ref borders);
                    Polygon pol = new Polygon();
                    PointCollection pc = MakeQuadrilateralPointHorizon(i, startPoint, x, delta_x, Altitude);
                    pol.Points = pc;
                    pol.Fill = Theme.Brushes[Brushesss[i]];
                    dock.Children.Add(pol);
                    CreateLabelContext(Percents[i], pc[1].X);
                    DockPanel.SetDock(pol, Dock.Left);
                    // After the first segment every start moves to x = delta_x. A later polygon's
                    // slanted bottom-left corner then lands at 0 in its own space, matching the
                    // slant of the segment docked before it.
                    startPoint.X += startPoint.X == 0 ? delta_x : 0;
                }
            }
        }
        /// <summary>
        ///  对排布的内容的调整
        /// </summary>
        /// <param name="i"> 比例数量索引 </param>
        /// <param name="delta_x">切角偏移量 </param>
        /// <param name="perc">比例长度 </param>
        /// <param name="flag"> 是否去掉边界 </param>
        /// <param name="lastlen"> 记录之前的长度 </param>
        private double Calc_X(int i, double delta_x, double perc, ref bool flag, ref double lastlen)
        {
            // Minimum width a segment is given when its share would be too small.
            int border = 15;
            // Length left once the slant overlaps between segments are taken out. Example: Length
            // 300, three segments and delta_x 20 give 260, which the widths of one pass are meant
            // to add up to.
            double repair_length = Length - (Percents.Count - 1) * delta_x;
            if (Percents.Count == 3)
            {
                // Once segment 0 has given up the room for the others, each later segment gets
                // only the minimum.
                if (flag)
                {
                    //最后的Padding的   |是边界
                    //             ｜  0   ｜  1   ｜2
                    {
                        lastlen += border;
                        return border;
                    }
                }
                else
                {
                    //第0组
                    if (i == 0)
                    {
                        //后面长度剩余长度不足 border的 2倍
                        if (repair_length - repair_length * perc <= 2 * border)
                        {
                            flag = true;
                            lastlen += (repair_length - 2 * border);
                            return repair_length - 2 * border;
                        }
                        else
                        {
                            lastlen += repair_length * perc;
                            return repair_length * perc;
                        }

                    }
                    else if (i == 1)
                    {
                        // 剩余的  ｜1｜2｜
                        if (repair_length - lastlen - repair_length * perc <= border)
                        {
                            double width = repair_length - lastlen - border;
                            lastlen += width;
                            return width;
                        }
                        else
                        {
                            //本次长度过小，过低
                            if (repair_length * perc <= border)
                            {
                                lastlen += border;
                                return border;
                            }
                            else
                            {
                                lastlen += repair_length * perc;
                                return repair_length * perc;
                            }

                        }
                    }
                    else if (i == 2)
                    {
                        // The last segment takes whatever is left, absorbing the minimum-width
                        // adjustments made before it.
                        return repair_length - lastlen;
                    }
                    else
                    {
                        lastlen += repair_length * perc;
                        return repair_length * perc;
                    }
                }
            }
            else
            {
                if (flag)
                {
                    lastlen += border;
                    return border;
                }
                // With any count other than three, the first segment that would leave border or
                // less for the rest gives that border away, unless it is the last segment. Every
                // later segment is then held to the minimum width.
                if (repair_length - repair_length * perc <= border)
                {
                    // Example: two segments, repair_length 280 and a first share of 0.96 would
                    // leave 11.2. The first segment therefore takes 265 and the second gets 15.
                    flag = true;
                    double width = repair_length - lastlen - (i < Percents.Count - 1 ? border : 0);
                    lastlen += width;
                    return width;
                }
                else
                {
                    lastlen += repair_length * perc;
                    return repair_length * perc;
                }
            }
        }
        private void CreateLabelContext(int num, double position)
        {
            // The negative left margin, equal to the polygon's top-right x, pulls the label back
            // over the polygon just docked, so its centred text sits on that segment.
            Label lb = new() { Margin = new Thickness(-position, 0, 0, 0), VerticalContentAlignment = VerticalAlignment.Center, HorizontalContentAlignment = HorizontalAlignment.Center, Padding = new Thickness(0) };
            lb.SetForegroundKey(BrushKeys.C1);
            lb.FontSize = Theme.Fonts.Smaller;
            lb.Content = num.ToString();
            dock.AddChild(lb, Dock.Left);
        }

        /// <summary>
        /// 计算四边形顶点
        /// </summary>
        /// <param name="i"> 序号 </param>
        /// <param name="startpoint">坐标起点</param>
        /// <param name="delta_x">切角偏移量</param>
        /// <param name="x">长度</param>
        /// <param name="y">高度</param>
        private PointCollection MakeQuadrilateralPointHorizon(int i, Point startpoint, double x, double delta_x, double y)
        {
            // Corners are added in the order top-left, top-right, bottom-right, bottom-left.
            PointCollection pc = new PointCollection();
            pc.Add(startpoint);
            //第一个
            if (i == 0)
            {
                // The first segment has a vertical left edge and a right edge slanting back by
                // delta_x. Example: start 0, x 130, delta_x 20 and height 20 give (0,0), (130,0),
                // (110,20), (0,20).
                pc.Add(new Point(startpoint.X + x, startpoint.Y));
                pc.Add(new Point(startpoint.X + x - delta_x, y));
                pc.Add(new Point(startpoint.X, y));

            }
            else if (i == Percents.Count - 1)
            {
                // The last segment slants only on its left, with its bottom-left corner delta_x
                // before the start, and ends with a vertical right edge.
                pc.Add(new Point(startpoint.X + x, startpoint.Y));
                pc.Add(new Point(startpoint.X + x, y));
                pc.Add(new Point(startpoint.X - delta_x, y));
            }
            else
            {
                // Middle segments slant on both sides by the same delta_x, forming parallelograms
                // that fit between their neighbours.
                pc.Add(new Point(startpoint.X + x, startpoint.Y));
                pc.Add(new Point(startpoint.X + x - delta_x, y));
                pc.Add(new Point(startpoint.X - delta_x, y));
            }
            return pc;
        }
        #region 接口实现方法
        public void UpdateUI()
        {
            // Rebuilds only while visible. Hidden controls still rebuild later through
            // SizeChanged.
            if (this.IsVisible)
            {
                dock.Children.Clear();
                MakeVerticalControlVer();
            }
        }
        public void HandleThemeColorChanged()
        {
            // Each polygon's Fill is read from Theme.Brushes once, when it is created, so a full
            // rebuild is what applies the new colours.
            if (IsVisible)
            {
                dock.Children.Clear();
                MakeVerticalControlVer();
            }
        }
        #endregion
    }
}
