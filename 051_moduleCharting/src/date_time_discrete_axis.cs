/*
 * Holds an ordered list of DateTime points for a chart's horizontal axis and turns them into tick
 * positions, labels and index lookups. Setters fill the list from date lists or trading time spans
 * at one-minute, ten-second or one-second steps, and positions are ratios, index divided by point
 * count, as in discrete_axis. plot_to_dc draws labels in one of four layouts chosen by family,
 * using CaculateTimesText for intraday ticks and CaculateMulityTimesText for multi-day trends.
 * CaculateMulityTimesText fills mulity_show_day_index, which mulity_on_label_convert then reads,
 * so ratios must be computed before labels are converted. The binary-search lookups assume the
 * points are sorted ascending.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Weldalio.Sdk;
using Weldalio.Core;
using System.Windows;
using Weldalio.Sdk.ModuleModel;
using System.Windows.Media;

namespace Module.Charting
{
    public class date_time_discrete_axis : discrete_axis<DateTime>, ISeriesData,IDatetimeAxisSpecialSettable
    {
        /// <summary>
        /// When true, tick ratios pass through CaculateMulityTimesText and labels go through
        /// mulity_on_label_convert, so day-start ticks read MM/dd and the others HH:mm.
        /// </summary>
        public bool is_mulity_trend = false;
        public bool if_need_thinck_grid_line = false;
        public int _mulity_count = 1;
        /// <summary>
        /// Number of trends sharing the plot width; CaculateMulityTimesText drops every second tick
        /// when width divided by this falls under 400, e.g. 1000 px over 3 trends gives about 333.
        /// </summary>
        public int mulity_count
        {
            get { return _mulity_count; }
            set { _mulity_count = value; }
        }
        private bool _show_last = true;
        /// <summary>
        /// Default candle width and gap in pixels, used by the long-period layout in plot_to_dc to
        /// place point i at 3 + i × (width + gap) + width / 2 from the left edge.
        /// </summary>
        private double m_stick_width = 5d;
        private double m_stick_interval = 2d;
        public bool IsMiniApp = false;
        /// <summary>
        /// Only its IsMinute flag is read here; it switches the long-period layout to one label per
        /// day.
        /// </summary>
        public Period _period = Periods.day;
        /// <summary>
        /// Appends without checking order, while value_to_ratio and value_to_index binary-search,
        /// so points must be added in ascending order for those lookups to work.
        /// </summary>
        public void add(DateTime date_time)
        {
            scales.Add(date_time);
        }
        public DateTime follow_location_datetime = DateTime.MinValue;
        /// <summary>
        /// Maps a yyyyMMdd day key to the scale index of that day's first kept tick; rebuilt by
        /// each CaculateMulityTimesText call and read by mulity_on_label_convert.
        /// </summary>
        public Dictionary<string, int> mulity_show_day_index = new Dictionary<string, int>();

        delegate_move_cross _event_move_cross;
        public delegate_move_cross event_move_cross { set { _event_move_cross = value; } }

        /// <summary>
        /// Selects the label format in on_label_convert and the drawing layout in plot_to_dc.
        /// </summary>
        public chart_family family = chart_family.normal_stock;

        public bool is_empty()
        {
            return (scales.Count <= 0) ? true : false;
        }
        public int get_count()
        {
            return scales.Count;
        }
        /// <summary>
        /// An empty list yields default(DateTime), midnight of 0001-01-01.
        /// </summary>
        public DateTime get_last_DateTime()
        {
            if (get_count() > 0)
            {
                return scales[scales.Count - 1];
            }
            return new DateTime();
        }
        public void clear()
        {
            scales.Clear();
        }
        /// <summary>
        /// Replaces all points with the given dates in their given order; the caller's list itself
        /// is not kept.
        /// </summary>
        public void set_trading_session_collection_by_date_list(List<DateTime> tsc)
        {
            scales.Clear();
            for (int i = 0; i < tsc.Count; i++)
            {
                scales.Add(tsc[i]);
            }
        }

        /// <summary>
        /// Starts from the given dates, then appends points every 10 seconds across each span,
        /// start and stop included.
        /// </summary>
        public void set_trading_session_collection_by_date_list_in_supertrade(List<DateTime> tsc, TradeTimeSpanCollection trade_time_spans)
        {
            scales.Clear();
            foreach (var item in tsc)
            {
                this.scales.Add(item);
            }

            foreach (TradeTimeSpan item in trade_time_spans)
            {
                // Holds the span's total seconds; the loop steps by 10, so a 60-second span offers
                // offsets 0, 10, ..., 60.
                double minutes = (item.stop - item.start).TotalSeconds;
                for (int i = 0; i <= minutes; i += 10)
                {
                    DateTime date = item.start.AddSeconds(i);
                    // Only points later than the current last one are appended, so the list stays
                    // strictly increasing past the seeded dates even where spans overlap them or
                    // each other.
                    if (scales.Count > 0 && date <= scales[scales.Count - 1])
                        continue;
                    this.scales.Add(date);
                }
            }
        }

        /// <summary>
        /// Splits the points into sections and returns their lengths in index counts, as doubles. A
        /// section closes at a point whose minute is divisible by 30 once at least
        /// min_section_count points have built up, or at a gap of over one minute when enough
        /// points are pending; the remaining tail is added last.
        /// </summary>
        public List<double> get_trading_session_collection_list(int min_section_count)
        {
            // This local list shadows the field; this.scales is the axis data.
            List<double> scales = new List<double>();
            if (this.scales.Count <= 0)
                return scales;
            int s_time = 0;
            int i = 0;
            int total_time = 0;
            foreach (DateTime item in this.scales)
            {
                if (i > 0)
                {
                    DateTime tmp_time = this.scales[i - 1];
                    TimeSpan tm = item.Subtract(tmp_time).Duration();

                    // A jump of more than one minute marks a session break; the point after the
                    // break is not counted into s_time.
                    if (tm.TotalMinutes > 1)
                    {
                        if (s_time >= min_section_count)
                        {
                            scales.Add(i - total_time);
                            total_time = i;
                            s_time = 0;
                        }
                        i++;
                        continue;
                    }
                }
                s_time++;
                // Example with min_section_count 2 and points 09:29, 09:30, 09:31: 09:30 closes a
                // section of length 1, and the tail adds (3 - 1) - 1 = 1, giving [1, 1].
                if (s_time >= min_section_count && item.Minute % 30 == 0)
                {
                    scales.Add(i - total_time);
                    total_time = i;
                    s_time = 0;
                    i++;
                }
                else
                {
                    i++;
                }
            }
            // The tail is measured to the last index, i - 1, rather than to the count.
            if (s_time > 0)
            {
                scales.Add((i - 1) - total_time);
            }
            return scales;
        }
        /// <summary>
        /// Appends one point per minute for each span, start and stop included, onto the existing
        /// points, then drops duplicates; the result is not re-sorted.
        /// </summary>
        public void set_trading_session_collection_no_clear(TradeTimeSpanCollection trade_time_spans)
        {
            foreach (TradeTimeSpan item in trade_time_spans)
            {
                double minutes = (item.stop - item.start).TotalMinutes;
                for (int i = 0; i <= minutes; i++)
                {
                    this.scales.Add(item.start.AddMinutes(i));
                }
            }
            // Distinct keeps each value's first occurrence in order, so overlaps between spans or
            // with existing points leave no repeats.
            List<DateTime> dt = scales.Distinct().ToList();
            scales.Clear();
            foreach (var item in dt)
            {
                this.scales.Add(item);
            }
        }
        /// <summary>
        /// Stores the given list itself, not a copy, so later changes by the caller show in the
        /// axis; null only empties the current list.
        /// </summary>
        public void set_scales(List<DateTime> sc)
        {
            if (sc == null)
            {
                scales.Clear();
                return;
            }
            scales = sc;
        }

        /// <summary>
        /// Returns the live internal list, so edits to it change the axis.
        /// </summary>
        public List<DateTime> get_scales()
        {
            return scales;
        }

        /// <summary>
        /// Rebuilds the points from trading spans at one-minute steps.
        /// </summary>
        public void set_trading_session_collection(TradeTimeSpanCollection tsc)
        {
            scales.Clear();
            foreach (TradeTimeSpan item in tsc)
            {
                add_continous_range_by_minute(item.start, item.stop);
            }
        }
        /// <summary>
        /// Both ends are included and a trailing fractional minute is dropped: 09:30 to 09:32:30
        /// gives 09:30, 09:31 and 09:32.
        /// </summary>
        public void add_continous_range_by_minute(DateTime begin_date, DateTime end_date)
        {
            double scale_count_total_minutes = (end_date - begin_date).TotalMinutes;
            for (int i = 0; i <= scale_count_total_minutes; i++)
            {
                this.scales.Add(begin_date.AddMinutes(i));
            }
        }
        /// <summary>
        /// Same inclusive stepping as the minute version, one point per second.
        /// </summary>
        public void add_continous_range_by_second(DateTime begin_date, DateTime end_date)
        {
            double scale_count_total_minutes = (end_date - begin_date).TotalSeconds;
            for (int i = 0; i <= scale_count_total_minutes; i++)
            {
                this.scales.Add(begin_date.AddSeconds(i));
            }
        }

        /// <summary>
        /// Intraday families show hour and minute; every other family shows the two-digit month.
        /// </summary>
        public override string on_label_convert(DateTime scale)
        {
            if (family == chart_family.normal_stock || family == chart_family.hg_nd)
            {
                return scale.ToString("HH:mm");
            }
            return scale.ToString("MM");
        }
        public bool show_last
        {
            get { return _show_last; }
            set { _show_last = value; }
        }

        /// <summary>
        /// The ISeriesData view always reports non-empty, regardless of the point count checked by
        /// is_empty().
        /// </summary>
        bool ISeriesData.is_empty
        {
            get { return false; }
        }

        public double stick_width
        {
            get { return m_stick_width; }
            set { m_stick_width = value; }
        }
        public double stick_interval
        {
            get { return m_stick_interval; }
            set { m_stick_interval = value; }
        }

        /// <summary>
        /// Picks the tick-thinning rule in CaculateTimesText and CaculateGridLines; in plot_to_dc
        /// the offset type also suppresses the last tick.
        /// </summary>
        datetime_axis_type _AxisType;
        public datetime_axis_type AxisType
        {
            get { return _AxisType; }
            set { _AxisType = value; }
        }

        delegate_location_cross _event_location_cross;
        public delegate_location_cross event_location_cross { set { _event_location_cross = value; } }

        bool _isSHfundBond = false;
        public bool isSHfundBond
        {
            get { return _isSHfundBond; }
            set { _isSHfundBond = value; }
        }

        /// <summary>
        /// Draws axis labels into relative_rect. For normal_stock and hg_nd the passed ratios are
        /// ignored and recomputed from the points, and in every layout except the long-period one
        /// labels are drawn only for the bottom position.
        /// </summary>
        public override void plot_to_dc(DrawingContext dc, Rect relative_rect, axis_position position, List<double> ratios)
        {
            double d = 0d;
            if (family == chart_family.normal_stock)
            {
                int indx = 0;
                // Ratios are fractions of the width: a tick at ratio 0.25 on a 400 px rect
                // starting at 10 lands at x = 110.
                ratios = CaculateTimesText(relative_rect);

                if (is_mulity_trend)
                {
                    ratios = CaculateMulityTimesText(ratios, relative_rect);
                }
                foreach (var item in ratios)
                {
                    // For offset axes the loop ends before the last tick, so that label is not
                    // drawn.
                    if (AxisType.Equals(datetime_axis_type.offset) && indx == ratios.Count - 1)
                        return;
                    d = item;
                    // With show_last false the final tick is skipped; as it is the last, skipping
                    // the indx increment changes nothing.
                    if (!show_last && indx == ratios.Count - 1)
                    {
                        continue;
                    }
                    Point center = new Point();
                    Point label_point = new Point();
                    if (position == axis_position.bottom)
                    {
                        center.X = relative_rect.Width * d + relative_rect.Left;
                        center.Y = relative_rect.Top;
                        label_point.X = center.X;
                        label_point.Y = center.Y + 4d;
                        // Maps the ratio back to a point through ratio_to_value to get the label's
                        // time.
                        DateTime k_date = ratio_to_value(d);

                        var text = string.Empty;
                        if (is_mulity_trend)
                        {
                            text = mulity_on_label_convert(k_date);
                        }
                        else
                        {
                            text = on_label_convert(k_date);
                        }

                        FormattedText formatted_text = Misc.make_formatted_text(text, QuickBrushes.DataAxisLabel, Constants.LabelFontSize);
                        Point real_label_point = new Point();
                        if (IsMiniApp)
                        {
                            // Mini app labels hug the plot edges: the first starts at its tick,
                            // the last ends at its tick, and the rest are centred.
                            double x = indx == 0 ? center.X : indx == ratios.Count - 1 ? center.X - formatted_text.Width : center.X - formatted_text.Width / 2;
                            real_label_point = new Point(x, label_point.Y - 4);
                        }
                        else
                        {
                            real_label_point = new Point(center.X - formatted_text.Width / 2, label_point.Y);
                        }
                        // On OS major version 5 labels are drawn one pixel lower.
                        if (Environment.OSVersion.Version.Major == 5)
                        {
                            real_label_point.Y = real_label_point.Y + 1;
                        }
                        dc.DrawText(formatted_text, real_label_point);
                    }
                    indx++;
                }
            }
            else
            {
                if (family == chart_family.fund_index)
                {
                    // Nine fixed range labels are laid out in equal slots; the scale points are
                    // not used in this layout.
                    string[] text = new string[] { "≤-7", "-7~-5", "-5~-3", "-3~0", "0", "0~3", "3~5", "5~7", "≥7" };
                    for (int i = 0; i < 9; i++)
                    {
                        Point center = new Point();
                        Point label_point = new Point();
                        // Width less 10 px is split into 18 half-slots so label i centres at (2i +
                        // 1) half-slots; a width of 190 gives interval 10.
                        double interval = (relative_rect.Width - 10d) / 18;
                        if (position == axis_position.bottom)
                        {
                            var txt = text[i];
                            // Text width is estimated at 6 px per character: the first label has
                            // length 3, so len 18 and, with interval 10, x = left + 10 - 9 + 3 =
                            // left + 4.
                            var len = txt.Length * 6;
                            center.X = (interval * 2 * i) + interval + relative_rect.Left - (len / 2) + 3d;
                            center.Y = relative_rect.Top;
                            label_point.X = center.X;
                            label_point.Y = center.Y + 4d;
                            Point real_label_point = Misc.fix_point(center);
                            FormattedText formatted_text = Misc.make_formatted_text(txt, QuickBrushes.DataAxisLabel, 10);
                            Point real_label_point2 = new Point(real_label_point.X, label_point.Y);

                            dc.DrawText(formatted_text, real_label_point2);
                        }
                    }
                }
                else
                {
                    if (family == chart_family.hg_nd)
                    {
                        // Same tick source as normal_stock, but ticks at ratio 0, labels reading
                        // 09:15 and labels closer than 30 px to the last drawn one are skipped;
                        // the offset and mini app rules do not apply.
                        int indx = 0;
                        ratios = CaculateTimesText(relative_rect);

                        if (is_mulity_trend)
                        {
                            ratios = CaculateMulityTimesText(ratios, relative_rect);
                        }
                        // Starts at x 0 in drawing coordinates, so the first label is drawn only
                        // if it begins at least 30 px from there.
                        Point pre_point = new Point(0d, 0d);
                        for (int i = 0; i < ratios.Count; i++)
                        {
                            double item = ratios[i];
                            d = item;
                            if (!show_last && i == ratios.Count - 1)
                            {
                                continue;
                            }
                            if (item == 0d)
                            {
                                continue;
                            }
                            Point center = new Point();
                            Point label_point = new Point();
                            if (position == axis_position.bottom)
                            {
                                center.X = relative_rect.Width * d + relative_rect.Left;
                                center.Y = relative_rect.Top;
                                label_point.X = center.X;
                                label_point.Y = center.Y + 4d;
                                DateTime k_date = ratio_to_value(d);

                                var text = string.Empty;
                                if (is_mulity_trend)
                                {
                                    text = mulity_on_label_convert(k_date);
                                }
                                else
                                {
                                    text = on_label_convert(k_date);
                                }

                                if (text == "09:15")
                                    continue;
                                FormattedText formatted_text = Misc.make_formatted_text(text, QuickBrushes.DataAxisLabel, Constants.LabelFontSize);
                                Point real_label_point = new Point(center.X - formatted_text.Width / 2, label_point.Y);
                                // A label is drawn only when it starts at least 30 pixels to the
                                // right of the last drawn one.
                                if (real_label_point.X - pre_point.X >= 30)
                                {
                                    pre_point = real_label_point;
                                    if (Environment.OSVersion.Version.Major == 5)
                                    {
                                        real_label_point.Y = real_label_point.Y + 1;
                                    }
                                    dc.DrawText(formatted_text, real_label_point);
                                }
                            }
                            indx++;
                        }
                    }
                    else
                    {
                        #region  MyRegion

                        // Layout for all other families: one label per month, per year when the
                        // points cross at least three years, or per day for minute periods, each
                        // at the stick position of its group's first point.
                        bool IsDfFirst = true;
                        int lastDate = 0;
                        // Holds the x centre of the last drawn label; starting at negative
                        // infinity lets the first label pass the spacing test.
                        double lastTextWidth = double.NegativeInfinity;

                        bool IsShowAllYear = false;
                        bool UnderDay = false;
                        // Minute periods switch to one label per day.
                        if (_period.IsMinute)
                        {
                            UnderDay = true;
                        }
                        int cyearByth = 0;
                        int cyearCount = 0;
                        // Counts year changes along the points and stops at the third, so points
                        // spanning three different years switch to yearly labels.
                        foreach (var item in scales)
                        {
                            if (item.Year != cyearByth)
                            {
                                cyearCount++;
                                cyearByth = item.Year;
                                if (cyearCount >= 3)
                                {
                                    IsShowAllYear = true;
                                    break;
                                }
                            }
                        }
                        int lastyear = 0;
                        int lastday = 0;
                        int Count = 0;
                        // Count is the index of the current point: it advances on each skipped
                        // point and inside the centerX expression for each labelled one.
                        foreach (DateTime item in scales)
                        {
                            // Minute periods group by day of month, year mode by year and
                            // otherwise by month; only a group's first point gets a label.
                            if (UnderDay)
                            {
                                if (item.Day == lastday)
                                {
                                    Count++;
                                    continue;
                                }
                                else
                                {
                                    lastday = item.Day;
                                }
                            }
                            else if (IsShowAllYear)
                            {
                                if (item.Year == lastyear)
                                {
                                    Count++;
                                    continue;
                                }
                                lastyear = item.Year;
                            }
                            else
                            {
                                if (item.Month == lastDate)
                                {
                                    Count++;
                                    continue;
                                }
                                else
                                {
                                    lastDate = item.Month;
                                }
                            }
                            string text;
                            // The first label, and every label in year mode, carries the year; the
                            // flag clears even if spacing then suppresses that label.
                            if (IsDfFirst || IsShowAllYear)
                            {
                                text = item.ToString("yyyy/MM");
                                IsDfFirst = false;
                            }
                            else if (UnderDay)
                            {
                                text = item.ToString("MM/dd");
                            }
                            else
                            {
                                text = item.ToString("MM");
                            }
                            FormattedText formatted_text = Misc.make_formatted_text(text, QuickBrushes.DataAxisLabel, Constants.LabelFontSize);
                            //centerX  = axis 计算周期时的中间位置 
                            double centerX = 3d + (Count++) * (m_stick_width + m_stick_interval) + relative_rect.Left + m_stick_width / 2;
                            // With default width 5 and gap 2, index 10 gives centerX = left + 3 +
                            // 70 + 2.5 = left + 75.5; a label within 50 px of the last drawn one
                            // is skipped unless it sits at or left of the rect's left edge.
                            if (centerX > relative_rect.Left && centerX - lastTextWidth < 50)
                                continue;
                            lastTextWidth = centerX;
                            double y = relative_rect.Top + 5;
                            Point real_label_point = new Point(centerX - formatted_text.Width / 2, y);
                            // Each drawn label gets a 5 px tick mark down from the axis top,
                            // snapped through Misc.fix_point.
                            dc.DrawLine(QuickPens.DataWhite, Misc.fix_point(new Point(centerX, relative_rect.Top)), Misc.fix_point(new Point(centerX, relative_rect.Top + 5)));
                            dc.DrawText(formatted_text, real_label_point);
                        }

                        #endregion
                    }
                }
            }
        }

        /// <summary>
        /// Adjusts tick ratios for a multi-day trend: it thins them when space per trend is tight,
        /// adds a tick at the first point of each calendar day, then keeps only the day-start tick
        /// for every day except the last, which also keeps its intraday ticks. Each kept day's
        /// first index is recorded in mulity_show_day_index for labelling.
        /// </summary>
        public List<double> CaculateMulityTimesText(List<double> ratios, Rect plot_area)
        {
            List<double> scales = new List<double>();

            int co = 0;
            foreach (var item in ratios)
            {
                // Under 400 px per trend every odd-positioned input ratio is dropped.
                if (plot_area.Width / mulity_count < 400)
                {
                    if (co % 2 != 0)
                    {
                        co++;
                        continue;
                    }
                }
                scales.Add(item);
                co++;
            }


            List<string> days_str = new List<string>();
            List<double> _remove_time = new List<double>();
            mulity_show_day_index.Clear();
            foreach (var item in this.scales)
            {
                var time = item.ToString("yyyyMMdd");
                if (days_str.Contains(time) == false)
                {
                    days_str.Add(time);
                    // IndexOf finds the first occurrence, the day's first point; with two days of
                    // 3 points each, the second day's start gives 3 / 6 = 0.5.
                    var sugest_scale = ((double)this.scales.IndexOf(item)) / (double)this.scales.Count;
                    // Contains compares doubles exactly, so a day start already present from
                    // CaculateTimesText, being the same index over the same count, is not added
                    // twice.
                    if (scales.Contains(sugest_scale) == false)
                    {
                        scales.Add(sugest_scale);
                    }
                }
            }

            // Sorting puts each day's start ahead of its later ticks, so the first ratio met per
            // day below is the one kept.
            scales.Sort();
            foreach (var item in scales)
            {
                // Turns a ratio back into a scale index; ratios are index over count, so rounding
                // gives the same index despite floating-point error.
                int index = (int)Math.Round(item * this.scales.Count, MidpointRounding.AwayFromZero);
                string d = this.scales[index].ToString("yyyyMMdd");
                if (days_str.Count == 0)
                {
                    return scales;
                }
                if (mulity_show_day_index.Keys.Contains(d) == false)
                {
                    mulity_show_day_index.Add(d, index);
                }
                else
                {
                    _remove_time.Add(item);
                }
                // Ticks on the last day are taken back out of the removal list, so the final day
                // keeps all its intraday ticks.
                if (d == days_str[days_str.Count - 1] && _remove_time.Contains(item))
                {
                    _remove_time.Remove(item);
                }
            }

            foreach (var item in _remove_time)
            {
                scales.Remove(item);
            }

            return scales;
        }

        /// <summary>
        /// Points stored at a recorded day-start index read as MM/dd and all others as HH:mm; until
        /// CaculateMulityTimesText has filled the map every point reads HH:mm.
        /// </summary>
        private string mulity_on_label_convert(DateTime t)
        {
            foreach (var item_key in mulity_show_day_index)
            {
                if (this.scales[item_key.Value].Equals(t))
                {
                    return t.ToString("MM/dd");
                }
            }
            return t.ToString("HH:mm");
        }

        /// <summary>
        /// Picks tick ratios for intraday axes in two passes: first candidate points on the hour or
        /// half hour plus the first and last points, then thinning by axis type and plot width.
        /// </summary>
        public List<double> CaculateTimesText(Rect plot_area)
        {
            List<double> scales = new List<double>();
            double count = 0;
            DateTime pre_date_time = new DateTime();
            string pre_h_m = string.Empty;
            foreach (DateTime item in this.scales)
            {
                int hour = item.Hour;
                string h_m = item.ToString("HH:mm");
                // A candidate is kept when its HH:mm differs from the last kept one and its gap
                // from the previous point has an hour part of 0 and a minute part of at most 1, so
                // a half-hour mark opening a session after a break is dropped; the first and last
                // points skip the gap test.
                if (item.Minute == 0 || item.Minute == 30 || count == this.scales.Count - 1 || count == 0)
                {
                    TimeSpan tt = item - pre_date_time;
                    if (family == chart_family.hg_nd)
                    {
                        // In hg_nd the 13:00 point never becomes a tick, though it still becomes
                        // the previous time for the next gap test.
                        if (h_m == "13:00")
                        {
                            pre_date_time = item;
                            count++;
                            continue;
                        }
                    }
                    if (h_m != pre_h_m)
                    {
                        if ((tt.Minutes <= 1 && tt.Hours == 0) || (count == 0 || count == (this.scales.Count - 1)))
                        {
                            // count is a double, so this is a real fraction: index 60 of 240
                            // points gives 0.25.
                            scales.Add((count) / (this.scales.Count));
                            pre_h_m = h_m;
                        }
                    }
                }
                pre_date_time = item;
                count++;
            }
            count = 0;

            List<double> scales2 = new List<double>();

            // Futures: over 400 px keep every 4th candidate, otherwise every 8th when there are 15
            // or more, else every 2nd; 12 candidates at 500 px keep positions 0, 4 and 8.
            if (_AxisType.Equals(datetime_axis_type.futures))
            {
                foreach (var item in scales)
                {
                    if (plot_area.Width > 400)
                    {
                        if (count % 4 != 0)
                        {
                            count++;
                            continue;
                        }
                    }
                    else if (scales.Count >= 15)
                    {
                        if (count % 8 != 0)
                        {
                            count++;
                            continue;
                        }
                    }
                    else if (count % 2 != 0)
                    {
                        count++;
                        continue;
                    }
                    scales2.Add(item);
                    count++;
                }
            }
            else if (_AxisType.Equals(datetime_axis_type.offset))
            {
                // Offset: under 400 px keep candidates 0, 2 and 5, then odd positions beyond 5
                // plus the last; wider plots keep all.
                foreach (var item in scales)
                {
                    if (plot_area.Width < 400)
                    {
                        if (count <= 5)
                        {
                            if (count != 0 && count != 2 && count != 5)
                            {
                                count++;
                                continue;
                            }
                        }
                        else if (count % 2 == 0 && count != scales.Count - 1)
                        {
                            count++;
                            continue;
                        }
                    }
                    scales2.Add(item);
                    count++;
                }
            }
            else if (_AxisType.Equals(datetime_axis_type.otc))
            {
                // OTC: over 400 px keep every second candidate; otherwise only positions 0, 4, 8,
                // 13, 18 and the last.
                foreach (var item in scales)
                {
                    if (plot_area.Width > 400)
                    {
                        if (count % 2 != 0)
                        {
                            count++;
                            continue;
                        }
                    }
                    else if (count != 0 && count != 4 && count != 8 && count != 13 && count != 18 && count != scales.Count - 1)
                    {
                        count++;
                        continue;
                    }
                    scales2.Add(item);
                    count++;
                }
            }
            else if (_AxisType.Equals(datetime_axis_type.pharbour))
            {
                // Under 580 px keep every second candidate.
                foreach (var item in scales)
                {
                    if (plot_area.Width < 580)
                    {
                        if (count % 2 != 0)
                        {
                            count++;
                            continue;
                        }
                    }
                    scales2.Add(item);
                    count++;
                }
            }
            else
            {
                // Other axis types: under 400 px keep every second candidate.
                foreach (var item in scales)
                {
                    if (plot_area.Width < 400)
                    {
                        if (count % 2 != 0)
                        {
                            count++;
                            continue;
                        }
                    }
                    scales2.Add(item);
                    count++;
                }
            }

            // Mini app keeps the first and last tick and, when the count is odd, the middle one: 5
            // ticks keep positions 0, 2 and 4, while 4 keep 0 and 3. Fewer than 3 ticks pass
            // through unchanged.
            if (IsMiniApp)
            {
                var cou = scales2.Count;
                List<double> ds = new List<double>();
                if (cou >= 3)
                {
                    for (int i = 0; i < cou; i++)
                    {
                        if (i == 0 || i == (cou - 1) || (i * 2 + 1) == cou)
                        {
                            ds.Add(scales2[i]);
                        }
                    }
                    return ds;
                }
            }

            return scales2;
        }
        /// <summary>
        /// Grid line ratios use the same candidate pass as CaculateTimesText without the hg_nd
        /// 13:00 skip, but the futures and default rules also keep the last candidate, futures
        /// under 400 px with fewer than 15 candidates keeps all, otc thins at 400 px and below, and
        /// pharbour falls to the default rule. Any exception gives an empty list.
        /// </summary>
        public List<double> CaculateGridLines(Rect plot_area)
        {
            try
            {
                // Index and fund index families take their lines from Misc.average_layout(1)
                // instead of the points.
                if (family == chart_family.index || family == chart_family.fund_index)
                {
                    return Misc.average_layout(1);
                }
                List<double> scales = new List<double>();
                double count = 0;
                DateTime pre_date_time = new DateTime();
                string pre_h_m = string.Empty;
                foreach (DateTime item in this.scales)
                {
                    int hour = item.Hour;
                    string h_m = item.ToString("HH:mm");
                    if (item.Minute == 0 || item.Minute == 30 || count == this.scales.Count - 1 || count == 0)
                    {
                        TimeSpan tt = item - pre_date_time;
                        if (h_m != pre_h_m)
                        {
                            if ((tt.Minutes <= 1 && tt.Hours == 0) || (count == 0 || count == (this.scales.Count - 1)))
                            {
                                scales.Add((count) / (this.scales.Count));
                                pre_h_m = h_m;
                            }
                        }
                    }
                    pre_date_time = item;
                    count++;
                }
                count = 0;

                List<double> scales2 = new List<double>();

                if (_AxisType.Equals(datetime_axis_type.futures))
                {
                    foreach (var item in scales)
                    {
                        if (plot_area.Width > 400)
                        {
                            if (count % 4 != 0 && count != scales.Count - 1)
                            {
                                count++;
                                continue;
                            }
                        }
                        else if (scales.Count >= 15)
                        {
                            if (count % 8 != 0 && count != scales.Count - 1)
                            {
                                count++;
                                continue;
                            }
                        }
                        scales2.Add(item);
                        count++;
                    }
                }
                else if (_AxisType.Equals(datetime_axis_type.offset))
                {
                    foreach (var item in scales)
                    {
                        if (plot_area.Width < 400)
                        {
                            if (count <= 5)
                            {
                                if (count != 0 && count != 2 && count != 5)
                                {
                                    count++;
                                    continue;
                                }
                            }
                            else if (count % 2 == 0 && count != scales.Count - 1)
                            {
                                count++;
                                continue;
                            }
                        }
                        scales2.Add(item);
                        count++;
                    }
                }
                else if (_AxisType.Equals(datetime_axis_type.otc))
                {
                    foreach (var item in scales)
                    {
                        if (plot_area.Width <= 400 && count != 0 && count != 4 && count != 8 && count != 13 && count != 18 && count != scales.Count - 1)
                        {
                            count++;
                            continue;
                        }
                        scales2.Add(item);
                        count++;
                    }
                }
                else
                {
                    foreach (var item in scales)
                    {
                        if (plot_area.Width < 400)
                        {
                            if (count % 2 != 0 && count != scales.Count - 1)
                            {
                                count++;
                                continue;
                            }
                        }
                        scales2.Add(item);
                        count++;
                    }
                }
                // In multi-trend mode this also rebuilds mulity_show_day_index.
                if (is_mulity_trend)
                {
                    scales2 = CaculateMulityTimesText(scales2, plot_area);
                }
                return scales2;
            }
            catch (Exception ex)
            {
                return new List<double>();
            }
        }

        /// <summary>
        /// Returns the indices where the day of month changes. The first point is included only
        /// when its time matches the one listed for the period, e.g. 09:30 for one_min; for other
        /// periods it is never included.
        /// </summary>
        public List<int> CaculateUnderDayPeriodRatio(Period period)
        {
            List<int> scales = new List<int>();
            int count = 0;
            int lastday = -1;
            foreach (DateTime item in this.scales)
            {
                int daytime = item.Day;
                // Only day of month is compared, so adjacent points with the same day number in
                // different months count as one day.
                if (lastday != daytime)
                {
                    if (count == 0)
                    {
                        if (period == Periods.one_min)
                        {
                            if (item.Minute == 30 && item.Hour == 9)
                            {
                                scales.Add(count);
                            }
                        }
                        else if (period == Periods.five_min)
                        {
                            if (item.Minute == 35 && item.Hour == 9)
                            {
                                scales.Add(count);
                            }
                        }
                        else if (period == Periods.fifteen_min)
                        {
                            if (item.Minute == 45 && item.Hour == 9)
                            {
                                scales.Add(count);
                            }
                        }
                        else if (period == Periods.thirty_min)
                        {
                            if (item.Minute == 0 && item.Hour == 10)
                            {
                                scales.Add(count);
                            }
                        }
                        else if (period == Periods.sixty_min)
                        {
                            if (item.Minute == 30 && item.Hour == 10)
                            {
                                scales.Add(count);
                            }
                        }
                    }
                    else
                    {
                        scales.Add(count);
                    }
                }
                lastday = daytime;
                count++;
            }
            return scales;
        }

        /// <summary>
        /// Binary search needs the points sorted ascending under date_compare; a hit gives index
        /// over count, e.g. 60 of 240 gives 0.25, and a miss gives -1.
        /// </summary>
        public override double value_to_ratio(DateTime value, double nothing= -1)
        {
            int index = this.scales.BinarySearch(value, new Weldalio.Sdk.Misc.formulas.date_compare());
            if (index >= 0)
            {
                return ((double)index) / ((double)this.scales.Count);
            }
            else
            {
                return -1;
            }
        }
        /// <summary>
        /// Same binary search as value_to_ratio but returns the index itself.
        /// </summary>
        public int value_to_index(DateTime value)
        {
            int index = this.scales.BinarySearch(value, new Weldalio.Sdk.Misc.formulas.date_compare());
            if (index >= 0)
            {
                return index;
            }
            else
            {
                return -1;
            }
        }
        /// <summary>
        /// An exact hit gives its index; otherwise the first point at or after the value is found
        /// by a linear scan and its index located by binary search. When that index is 0, or no
        /// later point exists, the result is -1.
        /// </summary>
        public int value_to_index1(DateTime value)
        {
            int index = this.scales.BinarySearch(value, new Weldalio.Sdk.Misc.formulas.date_compare());
            if (index >= 0)
            {
                return index;
            }
            var t = scales.Where(item => item.Ticks >= value.Ticks).ToList();
            if (t.Count > 0)
            {
                int index1 = this.scales.BinarySearch(t.First(), new Weldalio.Sdk.Misc.formulas.date_compare());
                if (index1 > 0)
                {
                    return index1;
                }
            }
            return -1;
        }
        /// <summary>
        /// A linear exact match returns the point before it, or the first point when the match is
        /// first; an unmatched date also returns the first point, and an empty axis gives
        /// 0001-01-01.
        /// </summary>
        public DateTime get_pre_trade_date(DateTime date_time)
        {
            if (scales.Count < 1)
            {
                return new DateTime(1, 1, 1);
            }
            int i = 0;
            foreach (var d in scales)
            {
                if (date_time == d)
                {
                    int r = (i - 1) > 0 ? (i - 1) : 0;
                    return scales[r];
                }
                i++;
            }
            return scales[0];
        }
        /// <summary>
        /// Returns -1 for an empty axis or a date at or before the first point or after the last;
        /// otherwise the index before the first point not earlier than the date, so points a, b, c
        /// and a date between a and b give 0.
        /// </summary>
        public int get_pre_trade_date_index(DateTime date_time)
        {
            if (scales.Count < 1)
            {
                return -1;
            }
            if (date_time.CompareTo(scales[0]) <= 0)
            {
                return -1;
            }
            if (date_time.CompareTo(scales[scales.Count - 1]) > 0)
            {
                return -1;
            }
            int i = 0;
            foreach (var d in scales)
            {
                if (date_time.CompareTo(d) <= 0)
                {
                    int r = (i - 1) > 0 ? (i - 1) : 0;
                    return r;
                }
                i++;
            }
            return scales.Count - 1;
        }
        /// <summary>
        /// Exact match gives the next point, clamped to the last; no match gives the last point,
        /// and an empty axis 0001-01-01.
        /// </summary>
        public DateTime get_next_trade_date(DateTime date_time)
        {
            if (scales.Count < 1)
            {
                return new DateTime(1, 1, 1);
            }
            int i = 0;
            foreach (var d in scales)
            {
                if (date_time == d)
                {
                    int r = (i + 1) < (scales.Count - 1) ? (i + 1) : (scales.Count - 1);
                    return scales[r];
                }
                i++;
            }
            return scales[scales.Count - 1];
        }

        /// <summary>
        /// Returns the first index whose point is not earlier than the date when is_can_equal is
        /// set, or strictly later otherwise; -1 for an empty axis, a date before the first point,
        /// or no such point.
        /// </summary>
        public int get_next_date_big_than_this(DateTime date_time, bool is_can_equal)
        {
            if (scales.Count < 1)
            {
                return -1;
            }
            if (date_time.CompareTo(scales[0]) < 0)
            {
                return -1;
            }
            int i = 0;
            foreach (var d in scales)
            {
                if (is_can_equal)
                {
                    if (date_time.CompareTo(d) > 0)
                    {
                        i++;
                        continue;
                    }
                    else
                    {
                        return i;
                    }
                }
                if (date_time.CompareTo(d) < 0)
                {
                    return i;
                }
                i++;
            }
            return -1;
        }

        /// <summary>
        /// First index on the same calendar date, compared field by field so time of day is
        /// ignored; -1 when none.
        /// </summary>
        public int get_same_date_start(DateTime date_time)
        {
            if (scales.Count < 1)
            {
                return -1;
            }
            int i = 0;
            foreach (var d in scales)
            {
                if ((date_time.Year == d.Year) && (date_time.Month == d.Month) && (date_time.Day == d.Day))
                {
                    return i;
                }
                i++;
            }
            return -1;
        }
        /// <summary>
        /// Scans every point and keeps the last index on that calendar date, so the points need not
        /// be sorted.
        /// </summary>
        public int get_same_date_end(DateTime date_time)
        {
            if (scales.Count < 1)
            {
                return -1;
            }
            int i = 0;
            int result = -1;
            foreach (var d in scales)
            {
                if ((date_time.Year == d.Year) && (date_time.Month == d.Month) && (date_time.Day == d.Day))
                {
                    result = i;
                }
                i++;
            }
            return result;
        }
        /// <summary>
        /// Same live list as get_scales.
        /// </summary>
        public List<DateTime> get_list_times()
        {
            return scales;
        }
    }
}
