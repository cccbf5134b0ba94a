/*
 * Draws numbers as text labels above or below values on a chart, and gives the NineControl those
 * labels' positions. number_line_series.plot skips points with index 0 and writes the absolute
 * index of every other point. It rebuilds number_series_data.NineInfos on each call. In the outer
 * family it looks for a NineControl on the visible candle chart of the current main chart group.
 * When it finds one, that control draws from NineInfos instead of this series drawing the text.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.UI;

namespace Weldalio.Widgets
{
    public class number_point : i_series_point
    {
        public double value;
        public int index;
        public DateTime date_time;
        public number_point()
        {
            value = 0;
            // The parameterless constructor stamps the current time, so such a point is not placed
            // on any earlier date.
            date_time = DateTime.Now;
            index = 0;
        }
        public number_point(double value, DateTime date_time, int index)
        {
            this.value = value;
            this.date_time = date_time;
            this.index = index;
        }
        public object user_data
        {
            get;
            set;
        }
    }


    public class NineInfo
    {
        public int index;
        /// <summary>
        /// Sits at (−1, −1) with zero size until the constructor replaces it.
        /// </summary>
        public Rect NineRect = new Rect(new Point(-1, -1), new Size(0, 0));
        public NineInfo(int _index, Rect rect)
        {
            index = _index;
            NineRect = rect;
        }
    }

    public class number_series_data : ISeriesData
    {
        public List<number_point> points = new List<number_point>();
        public List<NineInfo> NineInfos = new List<NineInfo>();
        public bool is_empty
        {
            get { return points.Count == 0; }
        }
        /// <summary>
        /// Each slot is 5 wide with a 2 gap unless the caller sets other values. The outer family
        /// places labels by these values.
        /// </summary>
        private double m_stick_width = 5;
        public double stick_width
        {
            set { m_stick_width = value; }
            get { return m_stick_width; }
        }
        private double m_stick_interval = 2;
        public double stick_interval
        {
            set { m_stick_interval = value; }
            get { return m_stick_interval; }
        }
    }

    public class number_line_series : BaseSeries
    {
        public double base_value_for_y_percent = -1;
        public override int move_mouse_offset(int offset, bool is_mouse_over, DateTime date_time)
        {
            // This series never moves the cross line.
            return 0;
        }


        private void HandleColorProfileChanged(object sender, EventArgs e)
        {
            replot();
        }

        public override void plot(ISeriesData series_data)
        {
            // A hidden canvas returns before anything is drawn, so the last drawing stays.
            if (!parent_canvas.IsVisible)
            {
                return;
            }
            if (!is_show || series_data == null || series_data.is_empty || !(series_data is number_series_data))
            {
                RenderOpen().Close();
                return;
            }


            NineControl nc = null;
            if (family == chart_family.outer)
            {
                // The NineControl is sought only while no compare widget is showing, and only from
                // the first visible chart holding a CandlePack.
                if (CompareManager.Instance.CurStockCompareWidget?.IsVisible != true)
                {
                    {
                        Weldalio.Sdk.ModuleModel.Widget PRewidget = drawline_instance.get_instance().get_cur_main_chart_widget();
                        if (PRewidget != null)
                        {
                            Grid chartGroup = (PRewidget as ChartGroupWidget).chart_grid;
                            {
                                foreach (ChartWidget chart in chartGroup.Children)
                                {
                                    if (chart.IsVisible & chart.series_pack is CandlePack)
                                    {
                                        nc = chart.core_chart.FindNineControl() as NineControl;
                                        break;

                                    }
                                }

                            }

                        }
                    }
                }
            }

            Point p = parent_canvas.plot_area.TopLeft;
            double w = parent_canvas.plot_area.Width;
            double h = parent_canvas.plot_area.Height;

            double left = parent_canvas.plot_area.TopLeft.X;
            number_series_data _series_data = series_data as number_series_data;
            double width = _series_data.stick_width;
            double left1 = left + width / 2;

            DrawingContext dc = RenderOpen();

            int count = 0;

            // Rebuilt on every plot, so the list only holds the labels from the latest draw.
            _series_data.NineInfos.Clear();

            foreach (number_point ppt in _series_data.points)
            {
                // Index 0 has no label, but count still advances so later labels keep their slots.
                if (ppt.index == 0)
                {
                    count++;
                    continue;
                }
                Point dppt = polyline_point_to_drawing_point(ppt, p, w, h);

                Point start = new Point(dppt.X, dppt.Y);

                if (family == chart_family.outer)
                {
                    // Outer labels are placed by slot, not by time. A ±9 label starts 6 px left of
                    // the slot centre and other labels 4.5 px left.
                    double x = count * (_series_data.stick_width + _series_data.stick_interval) + parent_canvas.default_margin_x + left1;
                    if (ppt.index == -9 || ppt.index == 9)
                    {
                        start.X = x - 6;
                        dppt.X = x;
                    }
                    else
                    {
                        start.X = x - 4.5;
                    }
                }
                else
                {
                    start.X -= 4.5;
                }

                string brush = IndexedPalette.IndexToBrushKey(18);
                double fontsize = Theme.Fonts.Smaller - 1;
                if (ppt.index == -9)
                {
                    brush = BrushKeys.DataRise;
                    fontsize = Theme.Fonts.Smaller + 1;
                    if (family == chart_family.outer)
                    {
                        // For ±9 in the outer family this replaces the start set above: 8 px left
                        // of the slot, 4 px lower for −9.
                        start = new Point(dppt.X - 8, dppt.Y + 4);
                    }
                }
                else if (ppt.index == 9)
                {
                    brush = BrushKeys.DataFall;
                    fontsize = Theme.Fonts.Smaller + 1;
                    if (family == chart_family.outer)
                    {
                        start = new Point(dppt.X - 8, dppt.Y);
                    }

                }

                // Each label's position is stored as a zero-size rectangle at the text's start
                // point.
                NineInfo n = new NineInfo(ppt.index, new Rect(start, start));
                _series_data.NineInfos.Add(n);


                FormattedText drawText = Theme.Fonts.MakeFormattedText(Math.Abs(ppt.index).ToString(), Theme.Brushes[brush], fontsize);
                count++;

                // In the outer family the text is drawn here only when no NineControl was found.
                if (family != chart_family.outer)
                {
                    dc.DrawText(drawText, start);
                }
                else
                {
                    if (nc == null)
                    {
                        dc.DrawText(drawText, start);
                    }
                }



            }


            if (nc != null)
            {
                nc.DrawControls(_series_data.NineInfos);
            }


            dc.Close();
        }

        public Point polyline_point_to_drawing_point(number_point ppt, Point offset_point, double width, double height)
        {
            double x = width * parent_canvas.axis_x.value_to_ratio(ppt.date_time, -1) + offset_point.X;
            double y = 0;
            // Negative indexes sit 12 px below the value and others 32 px above it. With height
            // 200, offset 10 and a ratio of 0.6 the base is 90, giving 102 and 58.
            if (ppt.index < 0)
            {
                y = height * (1 - parent_canvas.axis_y.value_to_ratio(ppt.value, base_value_for_y_percent)) + offset_point.Y + 12;
            }
            else
            {
                y = height * (1 - parent_canvas.axis_y.value_to_ratio(ppt.value, base_value_for_y_percent)) + offset_point.Y - 32;
            }
            return new Point(x, y);
        }
        public void clear_data()
        {
            RenderOpen().Close();
        }
    }
}
