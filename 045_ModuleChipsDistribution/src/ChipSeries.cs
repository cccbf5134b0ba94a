/*
 * Renders the chip distribution as horizontal bars, one per price level, each as long as its chip
 * amount relative to the largest amount. Assigning series_data triggers plot. plot maps every
 * price to a row using the parent canvas's bounds and the active axis type. It walks the list
 * accumulating chip amounts and records cost percentiles back into the canvas through set_cost.
 * Prices outside the bounds are counted but not drawn, and rows within about two pixels of the
 * last drawn bar are skipped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Sdk;
using System.Windows.Media;
using System.Windows;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Misc;
using static Weldalio.Sdk.Misc.formulas;
using Weldalio.UI;
using ChangeAxisType = Weldalio.Common.ChangeAxisType;

namespace Module.ChipsDistribution
{
    public class ChipSeries : DrawingVisual
    {
        public ChipCanvas parent_canvas;
        List<CCloudData> points = new List<CCloudData>();
        /// <summary>
        /// Area of the instruction icon from the latest drawn plot; the canvas hit-tests clicks
        /// against it.
        /// </summary>
        public Rect doc_rect = Rect.Empty;

        static DrawingImage gmt_document = Theme.MakeDrawingImageFromDrawing("DrawingGroup.document.instruction");
        public static Pen fall_pen = new Pen(Theme.ResourceBrush("Brush.CandleFall"), 1);
        public static Pen rise_pen = new Pen(Theme.ResourceBrush("Brush.Rise"), 1);
        public static Pen white_pen = new Pen(Brushes.White, 1);

        /// <summary>
        /// Freezes the shared static pens, making them unmodifiable.
        /// </summary>
        public ChipSeries()
        {
            fall_pen.Freeze();
            rise_pen.Freeze();
            white_pen.Freeze();
        }

        public List<CCloudData> series_data
        {
            get { return points; }
            // Setting the list redraws at once, so the canvas fields must already hold the bounds
            // and totals for this data.
            set
            {
                points = value;
                plot();
            }
        }

        private bool IsOutRange(double price, double max, double min)
        {
            if (price > max || price < min)
                return true;
            else
                return false;
        }

        /// <summary>
        /// For each threshold 0.05, 0.15, 0.5, 0.85 and 0.95, records the first price whose
        /// cumulative share exceeds it; a filled value is never overwritten. With amounts 30, 30
        /// and 40 out of 100, the shares are 0.3, 0.6 and 1.0. The first price sets the 5% and 15%
        /// costs, the second the average, and the third the 85% and 95% costs.
        /// </summary>
        private void set_cost(double price, double pecent)
        {
            if (double.IsNaN(parent_canvas.cost_5_price) && pecent > 0.05)
                parent_canvas.cost_5_price = price;

            if (double.IsNaN(parent_canvas.cost_15_price) && pecent > 0.15)
                parent_canvas.cost_15_price = price;

            if (double.IsNaN(parent_canvas.averige_price) && pecent > 0.5)
                parent_canvas.averige_price = price;

            if (double.IsNaN(parent_canvas.cost_85_price) && pecent > 0.85)
                parent_canvas.cost_85_price = price;

            if (double.IsNaN(parent_canvas.cost_95_price) && pecent > 0.95)
                parent_canvas.cost_95_price = price;
        }

        public void plot()
        {
            double max = parent_canvas.max;
            double min = parent_canvas.min;
            double max_jeton = parent_canvas.max_jeton;
            double total_jeton = parent_canvas.total_jeton;
            double close = parent_canvas.close;

            // Without data or bounds, the visual is opened and closed empty, which clears the
            // previous drawing; doc_rect keeps its last value.
            if (series_data == null || series_data.Count <= 0 || Double.IsNaN(max) || Double.IsNaN(min))
            {
                DrawingContext dctx = RenderOpen();
                dctx.Close();
                return;
            }

            double actual_width = parent_canvas.ActualWidth;
            // An explicitly set Height wins; when Height is unset (NaN), the laid-out height is
            // used.
            double height = parent_canvas.Height;
            if (Double.IsNaN(height))
                height = parent_canvas.ActualHeight;

            // last_y holds the row of the last bar drawn; send_jeton is the running chip total
            // over every entry seen so far, drawn or not.
            double last_y = 0;
            double send_jeton = 0;

            DrawingContext ctx = RenderOpen();

            // The icon sits 30 pixels from the right edge and 5 from the top, 16 pixels square.
            doc_rect = new Rect(new Point(actual_width - 30, 5), new Size(16, 16));
            ctx.DrawImage(gmt_document, doc_rect);

            int k = 0;
            foreach (CCloudData cloud in series_data)
            {
                double price = cloud.m_fPrice;
                k++;
                double y;
                // On the log axis the bounds are in log10 units: with min 1, max 2 and height 200,
                // a price of 31.6 (log10 about 1.5) lands near row 100.
                if (ChangeAxisType.change_axis_type == axis_type.log10.ToString())
                {
                    if (IsOutRange(Math.Log10(price), max, min))
                    {
                        // Skipped entries still add to the running total and may set cost
                        // percentiles, so the costs reflect the whole distribution, not just the
                        // visible part.
                        send_jeton += cloud.m_fJeton;
                        set_cost(price, send_jeton / total_jeton);
                        continue;
                    }

                    y = (int)(height * (1.00D - (Math.Log10(price) - min) / (max - min)));
                }
                else if (ChangeAxisType.change_axis_type == axis_type.zero.ToString())
                {
                    if (!Double.IsNaN(parent_canvas.percent_first_open))
                    {
                        double value = (price - parent_canvas.percent_first_open) / parent_canvas.percent_first_open;
                        if (IsOutRange(value, max, min))
                        {
                            send_jeton += cloud.m_fJeton;
                            set_cost(price, send_jeton / total_jeton);
                            continue;
                        }
                        y = (int)(height * (1.00D - (value - min) / (max - min)));

                    }
                    else
					{
                        if (IsOutRange(price, max, min))
                        {
                            send_jeton += cloud.m_fJeton;
                            set_cost(price, send_jeton / total_jeton);
                            continue;
                        }
						y = (int)(height * (1.00D - (price - min) / (max - min)));
					}
                }
                else
                {
                    if (IsOutRange(price, max, min))
                    {
                        send_jeton += cloud.m_fJeton;
                        set_cost(price, send_jeton / total_jeton);
                        continue;
                    }
                    // Row is the height times the distance below max, truncated to a whole pixel:
                    // height 200, min 10, max 20 and a price of 15 give row 100.
                    y = (int)(height * (1.00D - (price - min) / (max - min)));
                }
                double curr_jeton = cloud.m_fJeton;
                // Bar length scales with the entry's share of the largest amount: half of
                // max_jeton spans half the width.
                double x = curr_jeton / max_jeton * actual_width;
                send_jeton += curr_jeton;
                double percent = send_jeton / total_jeton;
                set_cost(price, percent);
                // The default pen is rise_pen; the average-cost row uses white_pen, and prices
                // above close use fall_pen.
                Pen pen = rise_pen;
                if (!double.IsNaN(parent_canvas.averige_price) && price.Equals(parent_canvas.averige_price))
                    pen = white_pen;
                else if (!double.IsNaN(close))
                {
                    if (price > close)
                        pen = fall_pen;
                }

                // A bar is drawn in four cases: while last_y is still 0, for the average-cost row,
                // for the final entry, or when the row is more than 1.99 pixels from the last
                // drawn bar. Other rows are skipped so neighbouring bars do not pile onto the same
                // pixels.
                if (last_y == 0)
                {
                    // The 0.5 offsets put the one-pixel line on a pixel centre so it renders
                    // sharply.
                    ctx.DrawLine(pen, new Point(0, (int)y + 0.5), new Point(Math.Ceiling(x) + 0.5, (int)y + 0.5));
                    last_y = y;
                }
                else if(!double.IsNaN(parent_canvas.averige_price) && price.Equals(parent_canvas.averige_price))
                {
                    ctx.DrawLine(pen, new Point(0, (int)y + 0.5), new Point(Math.Ceiling(x) + 0.5, (int)y + 0.5));
                    last_y = y;
                }
                else if (k == series_data.Count)
                {
                    ctx.DrawLine(pen, new Point(0, (int)y + 0.5), new Point((Math.Ceiling(x)), (int)y + 0.5));
                    last_y = y;
                }
                else if(Math.Abs(y - last_y) > 1.99)
                {
                    ctx.DrawLine(pen, new Point(0, (int)y + 0.5), new Point(Math.Ceiling(x) + 0.5, (int)y + 0.5));
                    last_y = y;
                }
            }
            ctx.Close();
        }
    }
}
