/*
 * Draws a chip distribution on its ChipCanvas as one horizontal line per price level in
 * series_data. Each line's length is the level's jeton relative to the canvas's max_jeton, and its
 * height comes from the price within the canvas's min–max range under the current Y-axis mode.
 * While walking the levels in order, it accumulates jeton as a share of total_jeton and records on
 * the canvas the first prices where that share passes 5%, 15%, 50%, 85% and 95%. A document icon
 * is always drawn at the top right, and a close icon beside it when isNeedClose is set. Assigning
 * series_data replots immediately.
 */
using Weldalio.Core.DataModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Weldalio.UI;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Common;
using static Weldalio.Sdk.Misc.formulas;

namespace Weldalio.Widgets
{
    public class ChipSeries : DrawingVisual
    {
        /// <summary>
        /// When true, plot draws a close button 30 units from the right edge and moves the document
        /// icon 30 units further left.
        /// </summary>
        public bool isNeedClose = false;
        public ChipCanvas parent_canvas;
        public static WeldalioPen FallPen = new WeldalioPen { Brushkey = Weldalio.UI.BrushKeys.CandleFall };
        public static WeldalioPen RisePen = new WeldalioPen { Brushkey = Weldalio.UI.BrushKeys.CandleRise };
        public static WeldalioPen WhitePen = new WeldalioPen { Brushkey = Weldalio.UI.BrushKeys.DataUnchanged };

        private List<Weldalio.Sdk.Misc.formulas.CCloudData> points = new List<CCloudData>();
        private static DrawingImage gmt_document = Weldalio.UI.Theme.Drawings["DrawingGroup.document.instruction"];
        private static DrawingImage closeBtn = Weldalio.UI.Theme.Drawings.MakeDrawingFromGeometryGroup("DrawingGroup.CloseBtn");
        public ChipSeries() : base()
        {

        }
        /// <summary>
        /// The setter calls plot, which reads parent_canvas, so parent_canvas must be assigned
        /// before series_data is.
        /// </summary>
        public List<Weldalio.Sdk.Misc.formulas.CCloudData> series_data
        {
            get
            {
                return this.points;
            }
            set
            {
                this.points = value;
                this.plot();
            }
        }

        /// <summary>
        /// Both rectangles stay Rect.Empty until a plot runs with data. They are rewritten on each
        /// such plot, and closeRect keeps its old value when the close button is turned off.
        /// </summary>
        public Rect doc_rect = Rect.Empty;
        public Rect closeRect = Rect.Empty;

        // 不再平均分布，按照价格分布
        private bool IsOutRange(double price, double max, double min)
        {
            if (price > max || price < min)
            {
                return true;
            }
            return false;
        }

        // 不再平均分布，按照价格分布
        private void set_cost(double price, double pecent)
        {
            if (Double.IsNaN(parent_canvas.cost_5_price) && pecent > 0.05)
            {
                parent_canvas.cost_5_price = price;
            }
            if (Double.IsNaN(parent_canvas.cost_15_price) && pecent > 0.15)
            {
                parent_canvas.cost_15_price = price;
            }
            if (Double.IsNaN(parent_canvas.averige_price) && pecent > 0.50)
            {
                parent_canvas.averige_price = price;
            }
            if (Double.IsNaN(parent_canvas.cost_85_price) && pecent > 0.85)
            {
                parent_canvas.cost_85_price = price;
            }
            if (Double.IsNaN(parent_canvas.cost_95_price) && pecent > 0.95)
            {
                parent_canvas.cost_95_price = price;
            }
        }
        public void plot()
        {
            var _max = parent_canvas.max;
            var _min = parent_canvas.min;
            var total_jeton = parent_canvas.total_jeton; // 不再平均筹码
            var max_jeton = parent_canvas.max_jeton;            
            var close_price = parent_canvas.close;
            // Opening and closing an empty render replaces the previous drawing, so missing data
            // or an unset range clears the visual.
            if (this.series_data == null || this.series_data.Count <= 0 || Double.IsNaN(_max) || Double.IsNaN(_min))
            {
                DrawingContext dc1 = this.RenderOpen();
                dc1.Close();
                return;
            }
            var useActualWidth = parent_canvas.ActualWidth;
            // Height is NaN unless set explicitly, in which case the laid-out ActualHeight is
            // used.
            var useActualHeight = parent_canvas.Height;
            if (Double.IsNaN(useActualHeight))
            {
                useActualHeight = parent_canvas.ActualHeight;
            }
            double prev_point_y = 0;
            double prev_point_x = 0;

            DrawingContext dc = this.RenderOpen();
            var extendWidth = 0.0;
            if (isNeedClose)
            {
                extendWidth = 30;
                closeRect = new Rect(new System.Windows.Point(useActualWidth - 30, 5), new System.Windows.Size(16, 16));
                dc.DrawImage(closeBtn, closeRect);
            }
            doc_rect = new Rect(new System.Windows.Point(useActualWidth - 30 - extendWidth, 5), new System.Windows.Size(16, 16));
            dc.DrawImage(gmt_document, doc_rect);
              
            int count = 0;
            double lastRight = 0;
            double cur_percent = 0; // 不在平均分布，按照百分比分配筹码的数据
            foreach (CCloudData s in this.series_data)
            {
                var price = s.m_fPrice;
                count++;

                double point_y;
                // Logarithm mode compares Log10(price) with the canvas max and min, so those
                // bounds are in log10 units in that mode.
                if (ChangeAxisType.change_axis_type == AxisYType.Logarithm.ToString())
                {
                    if (IsOutRange(Math.Log10(price), _max, _min))
                    {
                        // Levels outside the visible range are not drawn but still count toward
                        // the cumulative share and the cost prices.
                        cur_percent += s.m_fJeton;
                        set_cost(price, cur_percent / total_jeton);
                        continue;
                    }
                    point_y = (int)(useActualHeight * (1 - (Math.Log10(price) - _min) / (_max - _min)));
                }
                else if (ChangeAxisType.change_axis_type == AxisYType.Percent.ToString())
                {
                    if (!Double.IsNaN(parent_canvas.percent_first_open))
                    {
                        // This is the price change relative to the first open: an open of 10 and a
                        // price of 11 give 0.1. Without a first open, raw prices are used.
                        double trans_percent = (price - parent_canvas.percent_first_open) / parent_canvas.percent_first_open;
                        if (IsOutRange(trans_percent, _max, _min))
                        {
                            cur_percent += s.m_fJeton;
                            set_cost(price, cur_percent / total_jeton);
                            continue;
                        }
                        point_y = (int)(useActualHeight * (1 - (trans_percent - _min) / (_max - _min)));
                    }
                    else
                    {
                        if (IsOutRange(price, _max, _min))
                        {
                            cur_percent += s.m_fJeton;
                            set_cost(price, cur_percent / total_jeton);
                            continue;
                        }
                        point_y = (int)(useActualHeight * (1 - (price - _min) / (_max - _min)));
                    }
                }
                else
                {
                    if (IsOutRange(price, _max, _min))
                    {
                        cur_percent += s.m_fJeton;
                        set_cost(price, cur_percent / total_jeton);
                        continue;
                    }
                    // Y grows downward and is truncated to an int. With height 200, min 10 and max
                    // 20, a price of 15 maps to 200 × (1 − 0.5) = 100.
                    point_y = (int)(useActualHeight * (1 - (price - _min) / (_max - _min)));
                }

                // 不再平均分布，根据成交量比重计算长度
                double width = s.m_fJeton;
                // With a max_jeton of 50, a jeton of 25 and a width of 200, the line reaches x =
                // 100.
                double point_x = width / max_jeton * useActualWidth;
                cur_percent += width;
                // 计算仓位
                double percent = cur_percent / total_jeton;
                set_cost(price, percent);

                // A price exactly equal to the average price gets WhitePen. A price above the
                // close gets FallPen, and anything else, or any price when the close is NaN, gets
                // RisePen.
                var p = RisePen.FormatPen();
                if (!Double.IsNaN(parent_canvas.averige_price) && price.Equals(parent_canvas.averige_price))
                {
                    p = WhitePen.FormatPen();
                }
                else if (!Double.IsNaN(close_price) && price > close_price)
                {
                    p = FallPen.FormatPen();
                }

                // A prev_point_y of 0 means nothing has been drawn yet, so a level that lands at y
                // 0 makes the next level count as first again. The average level and the last
                // level are always drawn. Other levels are drawn only if they are at least 2 units
                // from the last drawn y or extend past the previous level's right end. The +0.5
                // centres the 1-unit line on a pixel row.
                if (prev_point_y == 0)
                {
                    dc.DrawLine(p, new System.Windows.Point(0, (int)point_y + 0.5), new System.Windows.Point(Math.Ceiling(point_x) + 0.5, (int)point_y + 0.5));
                    prev_point_y = point_y;
                }
                else if (!Double.IsNaN(parent_canvas.averige_price) && price.Equals(parent_canvas.averige_price))
                {
                    dc.DrawLine(p, new System.Windows.Point(0, (int)point_y + 0.5), new System.Windows.Point(Math.Ceiling(point_x) + 0.5, (int)point_y + 0.5));
                    prev_point_y = point_y;
                }
                else if (count == this.series_data.Count)
                {
                    dc.DrawLine(p, new System.Windows.Point(0, (int)point_y + 0.5), new System.Windows.Point(Math.Ceiling(point_x), (int)point_y + 0.5));
                    prev_point_y = point_y;
                }
                else if ((Math.Abs(point_y - prev_point_y) > 1.99) || point_x > lastRight) //变动了超过2 则绘制  拖拽或者拉伸terminal下，左边起点可能是负数
                {
                    dc.DrawLine(p, new System.Windows.Point(0, (int)point_y + 0.5), new System.Windows.Point(Math.Ceiling(point_x) + 0.5, (int)point_y + 0.5));
                    prev_point_y = point_y;
                }
                // This updates for every in-range level, drawn or skipped, so the comparison above
                // is with the immediately preceding level.
                lastRight = point_x;
            }
            dc.Close();
        }
    }
}
