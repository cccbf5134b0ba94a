/*
 * Draws a horizontal bar of rise, flat and fall counts as slanted polygons docked left, each with
 * a count label. Percents and Brushess are parallel lists: a count sits at the same index as its
 * brush key. Every SizeChanged after Init clears the dock and rebuilds it. A theme change rebuilds
 * it too, but only while the control is visible. The slant offset comes from Altitude and Angle.
 * Calc_X splits Length among the segments and keeps small segments at least 15px wide.
 */
using Weldalio.Sdk;
using Weldalio.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Weldalio.Widgets
{
    using Weldalio.UI.Controls;
    /// <summary>
    /// 涨跌比控件
    /// </summary>
    public class RiseFallCompare : UserControl, Weldalio.UI.INewThemeColorChangedInterface
    {
        private readonly DockPanel dock;
        private List<int> percents = new List<int>();

        /// <summary>
        /// 宽度
        /// </summary>
        private double length;
        /// <summary>
        ///List控件显示的上下部分的高度值
        /// </summary>
        private double altitude;
        /// <summary>
        ///画面板斜线的夹角度数
        /// </summary>
        public double Angle;
        /// <summary>
        ///Radio总数
        /// </summary>
        private List<int> Percents
        {
            get { return percents; }
            set
            {
                // Only positive counts are kept, each appended together with the brush at the same
                // index. Example: value [5, 0, 3] with brushes [g, gr, r] appends percents [5, 3]
                // and Brushess [g, r].
                for (int i = 0; i < value.Count; i++)
                {
                    if (value[i] > 0)
                    {
                        Brushess.Add(this.brushes[i]);
                        percents.Add(value[i]);
                    }
                }
            }
        }
        /// <summary>
        /// 画笔类型: 绿，灰，红
        /// </summary>
        public List<string> brushes { get; set; }
        /// <summary>
        /// 绘制控件的宽度
        /// </summary>
        public double Length
        {
            get
            {
                return length;
            }
            set
            {
                this.length = value;
                // Setting Length also sizes the dock, and Calc_X divides that same value among the
                // segments.
                this.dock.Width = this.length;
            }
        }
        /// <summary>
        /// 绘制控件的高度
        /// </summary>
        public double Altitude
        {
            get
            {
                return this.altitude;
            }
            set
            {
                this.altitude = value;
                this.dock.Height = this.altitude;
            }
        }
        /// <summary>
        /// Brushess
        /// </summary>
        public List<string> Brushess = new List<string>();

        /// <summary>
        /// Init has to run before any drawing, because it installs the dock as content and hooks
        /// the rebuild on each resize.
        /// </summary>
        public void Init()
        {
            this.Content = this.dock;
            this.SizeChanged += (sender, e) =>
            {
                this.dock.Children.Clear();
                MakeVerticalControlVer();
            };
        }
        /// <summary>
        /// 初始化容器
        /// </summary>
        private void MakeVerticalControlVer()
        {
            bool Flag = false;
            double lastlen = 0;
            // Math.Tan takes radians, so Angle is in radians. Example: Altitude 20 and Angle π/4
            // give a slant of 20px.
            double delta_x = Altitude / Math.Tan(Angle);
            // A single count needs no polygons: the whole dock takes that brush, and the label
            // sits at offset 0.
            if (Percents.Count == 1)
            {
                this.dock.SetBackgroundKey(Brushess.First());
                CreateLabelContext(Percents.First(), 0);
                return;
            }
            else
            {
                Point point = new Point(0, 0);
                for (int i = 0; i < Percents.Count; i++)
                {
                    if (Percents[i] > 0)
                    {
                        // flag and lastlen are carried across iterations, so every width depends
                        // on the widths given before it.
                        var x = Calc_X(i, delta_x, (Percents[i] * 1.0) / Percents.Sum(), ref Flag, ref lastlen);
                        Polygon polygon1 = new Polygon();
                        PointCollection points1 = MakeQuadrilateralPointHorizon(i, point, x, delta_x, Altitude);
                        polygon1.Points = points1;
                        polygon1.Fill = Theme.Brushes[Brushess[i]];
                        this.dock.Children.Add(polygon1);
                        CreateLabelContext(Percents[i], points1[1].X);
                        DockPanel.SetDock(polygon1, Dock.Left);
                        // Only the first segment starts at x 0. Each later one starts delta_x in,
                        // so its bottom-left corner at 0 tucks under the previous segment's slant.
                        point.X = (point.X == 0) ? delta_x + point.X : point.X;
                    }
                }
            }
        }
        /// <summary>
        /// tempLength is Length less one slant width for each join between segments. With three
        /// segments, a leading segment is capped so the other two keep 15px each, and once that
        /// happens flag forces 15px for the rest. Example: Length 300, delta_x 10 and a first share
        /// of 0.95 give tempLength 280. Since 280 - 266 = 14 ≤ 30, the widths are 250, 15 and 15,
        /// which sum to 280.
        /// </summary>
        private double Calc_X(int i,double delta_x,double perc,ref bool flag, ref double lastlen)
        {
            int margin = 15;
            double tempLength = Length - (Percents.Count - 1) * delta_x;
            if (Percents.Count == 3)
            {
                if (flag)
                {
                    lastlen = lastlen + margin;
                    return margin;
                }
                else
                {
                    if (i == 0)
                    {
                        if (tempLength - (tempLength * perc) <= 2 * margin)
                        {
                            flag = true;
                            lastlen = lastlen + (tempLength - 2 * margin);
                            return (tempLength - 2 * margin);
                        }
                        else
                        {
                            lastlen = lastlen + tempLength * perc;
                            return tempLength * perc ;
                        }
                    }
                    else if (i == 1)
                    {
                        // The middle segment gets 15px when too little would remain after it at
                        // its share, and also when its own share is under 15px.
                        if (tempLength - lastlen - (tempLength * perc) <= margin)
                        {
                            lastlen = lastlen + margin;
                            return margin;
                        }
                        else
                        {
                            if (tempLength * perc <= margin)
                            {
                                lastlen = lastlen + margin;
                                return margin;
                            }
                            else
                            {
                                lastlen = lastlen + tempLength * perc;
                                return tempLength * perc ;
                            }

                        }
                    }
                    else if(i==2)
                    {
                        
                        // The last of three segments takes the remainder, so the three widths sum
                        // exactly to tempLength.
                        return tempLength - lastlen;
                    }
                    else
                    {
                        lastlen = lastlen + tempLength * perc;
                        return tempLength * perc;
                    }
                }
            }
            else
            {
                // With any count but three, only one 15px margin is reserved. Example: tempLength
                // 200 and a first share of 0.97 leave 6 ≤ 15, so the widths are 185 and then 15.
                if (flag)
                {
                    lastlen = lastlen + margin;
                    return margin;
                }
                else
                {
                    if (tempLength - (tempLength * perc) <= margin)
                    {
                        flag = true;
                        lastlen = lastlen + (tempLength - margin);
                        return (tempLength - margin );
                    }
                    else
                    {
                        lastlen = lastlen + tempLength * perc;
                        return tempLength * perc  ;
                    }
                }
            }
        }
        /// <summary>
        /// 创建文字上下容器
        /// </summary>
        /// <param name="num">涨跌家数</param>
        /// <param name="position">终点位置</param>
        private void CreateLabelContext(int num, double position)
        {

            // The negative left margin pulls the label back by position pixels, so it overlaps the
            // segment just drawn instead of taking space after it. A position of 0 leaves it in
            // place.
            var bottom = new Label
            {
                Margin = new Thickness(-position, 0, 0, 0),
                FontSize = Theme.Fonts.Smaller,
                Content = num.ToString(),
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                Padding = new Thickness(0),
            };
            bottom.SetForegroundKey(BrushKeys.C1);

            dock.AddChild(bottom, Dock.Left);

        }
        /// <summary>
        /// 创建左右的增减比容器
        /// </summary>
        /// <param name="i"></param>
        /// <param name="startpoint"></param>
        /// <param name="x"></param>
        /// <param name="delta_x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        private PointCollection MakeQuadrilateralPointHorizon(int i, Point startpoint, double x, double delta_x, double y)
        {
            // The points run top-left, top-right, bottom-right, bottom-left. The first segment
            // slants only on its right edge, the last only on its left, and middle ones on both.
            // Example: i 0, start (0,0), x 100, delta_x 10 and y 20 give (0,0), (100,0), (90,20),
            // (0,20).
            PointCollection points = new PointCollection();
            points.Add(startpoint);
            if (i == 0)
            {
                points.Add(new Point(startpoint.X + x, startpoint.Y));
                points.Add(new Point((startpoint.X + x - delta_x), y));
                points.Add(new Point((startpoint.X), y));
            }
            else if (i == Percents.Count - 1)
            {
                points.Add(new Point(startpoint.X + x, startpoint.Y));
                points.Add(new Point((startpoint.X + x), y));
                points.Add(new Point((startpoint.X - delta_x), y));
            }
            else
            {
                points.Add(new Point(startpoint.X + x, startpoint.Y));
                points.Add(new Point((startpoint.X + x - delta_x), y));
                points.Add(new Point((startpoint.X - delta_x), y));
            }
            return points;
        }
        public void HandleThemeColorChanged()
        {
            // A rebuild looks up the fills from Theme.Brushes again, so segments built before the
            // change get the new colours.
            if (IsVisible)
            {
                this.dock.Children.Clear();
                MakeVerticalControlVer();
            }
        }
    }
}
