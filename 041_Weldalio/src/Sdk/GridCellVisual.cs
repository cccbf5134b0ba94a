/*
 * Computes and draws the small visuals inside data-grid cells: log-scaled ratio bars (one-way or
 * two-way histograms), heat-map colour keys and an 8-pixel colour tag. DrawVisualCell writes
 * WidthRatio, TwoWayRatio and, for heat maps, FillBrushKey onto the IVisualData. PlotVisual and
 * PlotBlockDiagram later read those fields to size, place and colour a shape within the cell rect.
 * Heat colours come from bucketing the ratio into the static blue or red/green tables, depending
 * on which LineUpConfig header list holds the field. GetCodeHeatColor separately maps a security's
 * market and board to a colour key.
 */
using Weldalio.DataModel.Business;
using Weldalio.UI;
using Weldalio.Core;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Linq;
using Weldalio.Sdk.LineUp;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Controls;

namespace Weldalio.Sdk
{
    public static class GridCellVisual
    {
        /// <summary>
        /// Keyed by the signed, ceiling-rounded tenths of WidthRatio from GetHeatBrushKey. Negative
        /// indexes map to greens, positive ones to reds, and -1..1 to gray. The ranges are disjoint
        /// and cover every index from -10 to 10, so at most one entry matches whatever the
        /// enumeration order.
        /// </summary>
        public static Dictionary<RangeValue, string> DicRangeRedGreenColor = new Dictionary<RangeValue, string>()
        {
            {new RangeValue(){MaxValue=-8,MinValue=-10 },BrushKeys.Green4 },
            {new RangeValue(){MaxValue=-5,MinValue=-7 },BrushKeys.Green6 },
            {new RangeValue(){MaxValue=-2,MinValue=-4 },BrushKeys.Green9 },

            {new RangeValue(){MaxValue=1,MinValue=-1 },BrushKeys.Gray5 },

            {new RangeValue(){MaxValue=4,MinValue=2 },BrushKeys.Red8 },
            {new RangeValue(){MaxValue=7,MinValue=5 },BrushKeys.Red6 },
            {new RangeValue(){MaxValue=10,MinValue=8 },BrushKeys.Red4 },
        };

        public class RangeValue
        {
            /// <summary>
            /// Unset bounds default to the full int range, so a RangeValue with neither bound set
            /// matches any index.
            /// </summary>
            public int MaxValue { get; set; } = int.MaxValue;
            public int MinValue { get; set; } = int.MinValue;
        }

        /// <summary>
        /// Keyed by floor(WidthRatio * 5), so keys 0 to 5 cover ratios from 0 to 1, and a ratio of
        /// exactly 1 lands on key 5.
        /// </summary>
        public static Dictionary<int, string> DicRangeBlueColor = new Dictionary<int, string>()
        {
            {0 , BrushKeys.Blue10 },
            {1 , BrushKeys.Blue9 },
            {2 , BrushKeys.Blue8 },
            {3 , BrushKeys.Blue7 },
            {4 , BrushKeys.Blue6 },
            {5 , BrushKeys.Blue5 },
        };
        /// <summary>
        /// 画柱状图
        /// </summary>
        public static void DrawVisualCell(IVisualData visualData)
        {
            //画dataGrid内的柱状图
            SetHistogramRatio(visualData);
            // This runs after SetHistogramRatio because the heat colour is picked from the
            // WidthRatio it just wrote.
            if (visualData.VisualType == VisualMenuType.HeatMap)
            {
                visualData.FillBrushKey = GetHeatBrushKey(visualData);
            }
        }
        /// <summary>
        /// 点击板块导航绘制配色方法
        /// </summary>
        public static void PlotBlockDiagram(DrawingContext drawing, Rect rect, IVisualData visualData)
        {
            Brush brush = Theme.Brushes[visualData.FillBrushKey];
            // Centres an 8x8 square vertically with an 8 px left inset; a cell 20 high gives y =
            // 6.
            Point pointPadding = new Point() { X = 8, Y = rect.Height / 2 - 4 };
            Size size = new Size() { Height = 8, Width = 8 };
            Rect rectTag = new Rect(pointPadding, size);

            drawing.DrawRectangle(brush, Theme.Pens.MakePen(visualData.FillBrushKey), rectTag);
        }
        /// <summary>
        /// 绘制表格的表头显示
        /// </summary>
        public static void PlotVisual(DrawingContext drawing, Rect rect, IVisualData visualData)
        {
            if (visualData == null || visualData.VisualType == VisualMenuType.None || !visualData.bEnable)
            {
                return;
            }
            // The ratio exceeds 1 when the value lies beyond the column bounds; capping it keeps
            // the bar inside the cell, and the cap is written back to the data.
            visualData.WidthRatio = visualData.WidthRatio > 1 ? 1 : visualData.WidthRatio;
            //这块配色前端默认设计比较暗，需要透明度，也可以前端配色在theme里面做修改，这里统一设置透明度
            Brush brush = Theme.Brushes[visualData.FillBrushKey].Clone();
            // Opacity is set on the clone, so the theme's shared brush for this key keeps its own
            // opacity.
            brush.Opacity = 0.4;
            Point pointPadding = new Point();
            Size size = new Size() { Height = 12 };
            if (visualData.SupportHistogramType == HistogramType.NormalHistogram)
            {
                //正常的柱状图，以0为基坐标
                pointPadding = new Point() { X = 8, Y = (rect.Height - 12) / 2 };
                // With cell width 116 and ratio 0.5, the bar is (116 - 16) * 0.5 = 50 wide from x
                // = 8. The 2 px floor keeps tiny values visible.
                double widht = (rect.Width - 16) * visualData.WidthRatio;
                size.Width = widht > 2 ? widht : 2;
            }
            else if (visualData.SupportHistogramType == HistogramType.TwoWayHistogram)
            {
                //双向柱状图，Value可以一正一负
                double widht = rect.Width - 16;
                // The zero baseline splits the padded width by TwoWayRatio. For width 116 and
                // TwoWayRatio 0.25, x = 100 * 0.25 + 8 = 33.
                pointPadding = new Point() { X = widht * visualData.TwoWayRatio + 8, Y = (rect.Height - 12) / 2 };
                if (visualData.HorizontalLayout == HorizontalAlignment.Left)
                {
                    // A left bar grows leftward within the negative share. Ratio 0.8 gives 100 *
                    // 0.25 * 0.8 = 20 px, and X moves back to 13 so the bar ends on the baseline
                    // at 33.
                    double tempWidth = widht * visualData.TwoWayRatio * visualData.WidthRatio;
                    tempWidth = tempWidth > 2 ? tempWidth : 2;
                    size.Width = tempWidth;
                    pointPadding.X -= size.Width;
                }
                else
                {
                    // A right bar starts at the baseline and uses the remaining share; with
                    // TwoWayRatio 0.25 it spans up to 75 px.
                    double twoWayRatio = 1 - visualData.TwoWayRatio;
                    double tempWidth = widht * twoWayRatio * visualData.WidthRatio;
                    tempWidth = tempWidth > 2 ? tempWidth : 2;
                    size.Width = tempWidth;
                }
            }
            //目前双向柱状图没有 UI的暗度变化配色，故这里统一调用该方法
            DrawRectangleAndFixPoints(drawing, brush, Theme.Pens.MakePen(visualData.FillBrushKey), new Rect(pointPadding, size));
        }
        /// <summary>
        /// Snaps the rectangle's edges to device pixels so a thin outline does not blur across two
        /// pixel rows.
        /// </summary>
        public static void DrawRectangleAndFixPoints(DrawingContext drawingContext, Brush brush, Pen pen, Rect rect)
        {
            //矩形边缘进行细点处理，使其更清晰，且影响范围最低
            bool isOdd = pen.Thickness % 2 != 0;
            // An odd pen thickness centres the stroke on a pixel boundary, so both corners shift
            // by half a pixel onto pixel centres. With thickness 1, (8,4)-(58,16) becomes
            // (8.5,4.5)-(58.5,16.5). A fractional thickness such as 1.5 also counts as odd here.
            double half = isOdd ? 0.5 : 0;
            //左上角坐标
            List<Point> pointList = new List<Point>() { rect.TopLeft, rect.BottomRight };
            pointList = pointList.Select(p => new Point(p.X + half, p.Y + half)).ToList();
            //矩形端点所处位置必须为线段的一半，半像素点处理
            GuidelineSet guidelines = new GuidelineSet();
            guidelines.GuidelinesX.Clear();
            guidelines.GuidelinesY.Clear();
            foreach (var p in pointList)
            {
                guidelines.GuidelinesX.Add(p.X);
                guidelines.GuidelinesY.Add(p.Y);
            }
            //矩形绘制
            drawingContext.PushGuidelineSet(guidelines);
            drawingContext.DrawRectangle(brush, pen, new Rect(pointList[0], pointList[1]));
            // Popping removes the guideline set so it applies only to this rectangle.
            drawingContext.Pop();
        }
        /// <summary>
        /// 热度 颜色计算逻辑
        /// </summary>
        private static string GetHeatBrushKey(IVisualData visualData)
        {
            string brushKey = BrushKeys.Gray5;
            if (visualData.WidthRatio > 1)
            {
                visualData.WidthRatio = 1;
            }

            if (LineUpConfig.Instance.SupportBlueColorHeaderList.Contains(visualData.field.FieldID))
            {
                // A ratio of 0.47 gives floor(2.35) = 2, which maps to Blue8.
                int index = (int)Math.Floor(visualData.WidthRatio * 5);

                string tempBrushKey = BrushKeys.Gray5;
                if (DicRangeBlueColor.TryGetValue(index, out tempBrushKey))
                {
                    brushKey = tempBrushKey;
                }
            }
            else if (LineUpConfig.Instance.SupportRedGreenColorHeaderList.Contains(visualData.field.FieldID))
            {
                // The magnitude is ceil(ratio * 10) and its sign comes from Value. Ratio 0.35
                // gives 4 (Red8), or -4 (Green9) for a negative value; ratio 0.1 gives 1 (Gray5).
                int index = (int)Math.Ceiling(visualData.WidthRatio * 10);
                if (visualData.Value < 0)
                {
                    index *= -1;
                }

                foreach (var keyPair in DicRangeRedGreenColor)
                {
                    if (keyPair.Key.MaxValue >= index && keyPair.Key.MinValue <= index)
                    {
                        brushKey = keyPair.Value;
                        break;
                    }
                }
            }

            return brushKey;
        }
        /// <summary>
        /// Picks a colour key by market, checking the board membership through SecurityToBlock for
        /// the two A-share markets; any other market gets gray.
        /// </summary>
        public static string GetCodeHeatColor(Security security)
        {
            if (security.Market.Equals(Markets.ShanghaiStockA))
            {
                //上证A股,需判定科创板查询
                if (SecurityToBlock.instance.IsKCBSecurity(security))
                {
                    return BrushKeys.Purple5;
                }
                else
                {
                    return BrushKeys.Blue5;
                }
            }
            else if (security.Market.Equals(Markets.ShenzhenStockA))
            {
                //深圳A股,需判定创业板股票
                if (SecurityToBlock.instance.IsCYBSecurity(security))
                {
                    return BrushKeys.Yellow5;
                }
                else
                {
                    return BrushKeys.Orange5;
                }
            }
            else if (security.Market.Equals(Markets.USTM))
            {
                return BrushKeys.Pink6;
            }
            else
            {
                return BrushKeys.Gray5;
            }
        }
        /// <summary>
        /// 设置柱状图比例
        /// </summary>
        public static void SetHistogramRatio(IVisualData visualData)
        {
            var realValue = visualData.Value;
            var maxValue = visualData.MaxValue;
            var minValue = visualData.MinValue;

            //将量值类型缩减到最小单位的数字如88888  变成8.8888万  依此类推
            var valueNumberSegmentation = Math.Min(Math.Abs(maxValue), Math.Abs(minValue)).GetValueNumberSegmentation(NumberSegmentation.FourSeg);
            // All three values are scaled with the same segmentation, chosen from the smaller
            // absolute bound, so the ratios below compare like units.
            realValue = realValue.GetValueByNumberSegmentation(valueNumberSegmentation);
            maxValue = maxValue.GetValueByNumberSegmentation(valueNumberSegmentation);
            minValue = minValue.GetValueByNumberSegmentation(valueNumberSegmentation);

            if (visualData.VisualType == VisualMenuType.Histogram || visualData.VisualType == VisualMenuType.DigitalHistogram)
            {
                //双向化柱状图存在负值，需实时判断，而不根据设计需求决定 
                if (visualData.SupportHistogramType == HistogramType.TwoWayHistogram && minValue < 0)
                {
                    //双向化比例
                    double allWidth = Math.Abs(minValue) + Math.Abs(maxValue);
                    // With min -10 and max 30, TwoWayRatio is 0.25. A value of -5 is measured
                    // against 10: ln 6 / ln 11 ≈ 0.75. The early return keeps TwoWayRatio from
                    // being reset.
                    visualData.TwoWayRatio = Math.Abs(minValue) / allWidth;
                    visualData.WidthRatio = Math.Log(Math.Abs(realValue) + 1) / (Math.Log(Math.Abs(realValue < 0 ? minValue : maxValue) + 1));
                    return;
                }
                // Other histogram columns, and two-way columns whose minimum is not negative, get
                // a zero baseline and the one-way ratio below.
                visualData.TwoWayRatio = 0;
            }
            //实时计算的数据宽度比例只保留 total 比例
            double num = Math.Max(Math.Abs(minValue), Math.Abs(maxValue));
            realValue = Math.Abs(realValue) + 1;
            // The log scale compresses large values: bound 99 and value 9 give ln 10 / ln 100 =
            // 0.5. The +1 makes a zero value give ratio 0.
            visualData.WidthRatio = Math.Log(realValue) / Math.Log(num + 1);
        }
    }
}
