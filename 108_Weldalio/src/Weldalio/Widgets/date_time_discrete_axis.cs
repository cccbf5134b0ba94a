/*
 * Keeps an ordered list of DateTime points (the inherited scales list) for a category chart axis.
 * It turns each point into a position on the axis, computed as index divided by point count. It
 * fills the list from trading session spans or date lists, and answers lookups such as previous,
 * next or same-day index. It also chooses which positions get labels and grid lines from the axis
 * type, plot width and chart family, then draws those labels in plot_to_dc. The multi-day passes
 * rebuild mulity_show_day_index, which mulity_on_label_convert later reads. For that reason a
 * multi-day pass must run before labels are formatted, and scales and the session collection must
 * be set before grid lines or labels are computed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;

namespace Weldalio.Widgets
{
    /// <summary>
    /// Every position this axis hands out is a fraction of the point count: with 240 points, index
    /// 60 maps to 0.25. The last point maps to (n-1)/n, never to 1.0, except in the section family
    /// inside value_to_ratio.
    /// </summary>
    public class date_time_discrete_axis : discrete_axis<DateTime>, ISeriesData, IDatetimeAxisSpecialSettable
    {
        /// <summary>
        /// Used as a divisor of the plot width in CaculateMulityTimesTextNormal. With 0 the double
        /// division gives infinity for a positive width, so label thinning is not applied.
        /// </summary>
        public int _mulity_count = 1;
        public int mulity_count
        {
            get { return _mulity_count; }
            set { _mulity_count = value; }
        }

        /// <summary>
        /// When true, grid lines and minute labels go through CaculateMulityTimesText, and label
        /// text comes from mulity_on_label_convert instead of on_label_convert.
        /// </summary>
        public bool is_mulity_trend = false;
        /// <summary>
        /// Keys are scale points that mark the start of a block in the futures multi-day mode.
        /// Values are the dates printed for those points. It is created empty on first use in
        /// CaculateMulityTimesTextFuture if still null.
        /// </summary>
        public SortedDictionary<DateTime, DateTime> FutureFirstIndex;

        /// <summary>
        /// Appends with no sorting and no duplicate check. value_to_ratio and value_to_index use a
        /// binary search, so points must be appended in ascending order for those lookups to find
        /// them.
        /// </summary>
        public new void add(DateTime date_time)
        {
            scales.Add(date_time);
        }
        /// <summary>
        /// Only printed as the label of the section family in plot_to_dc; set through SetTickmins.
        /// </summary>
        int _tickMins;
        /// <summary>
        /// In CaculateTimesText this cuts the labels to first, middle and last. In plot_to_dc it
        /// left-aligns the first label and right-aligns the last one at their ticks.
        /// </summary>
        public bool IsMiniApp;
        delegate_move_cross _event_move_cross;
        /// <summary>
        /// Chooses the label format in on_label_convert and the drawing branch in plot_to_dc. It
        /// also decides whether value_to_ratio spreads points over the full width.
        /// </summary>
        public chart_family family;
        /// <summary>
        /// True for the axis types whose multi-day labels come from FutureFirstIndex rather than
        /// from calendar-day changes in scales. It also makes mulity_on_label_convert print the
        /// stored date instead of the point's own date.
        /// </summary>
        private bool ShouldUseFutures
        {
            get
            {
                return AxisType == datetime_axis_type.year || AxisType == datetime_axis_type.days ||
                   AxisType == datetime_axis_type.future_real_year_day || AxisType == datetime_axis_type.future_real_day ||
                   AxisType == datetime_axis_type.weeks || AxisType == datetime_axis_type.minutes15;
            }
        }
        public delegate_move_cross event_move_cross
        {
            set
            {
                _event_move_cross = value;
            }
        }
        /// <summary>
        /// Replaced by set_trading_session_collection. CaculateGridLines reads the stop time of
        /// each span except the last to find session boundaries that get thick grid lines.
        /// </summary>
        TradeTimeSpanCollection _TradeTimeSpanCollection = new TradeTimeSpanCollection();

        public new bool is_empty()
        {
            return scales.Count <= 0;
        }

        public new int get_count()
        {
            return scales.Count;
        }

        /// <summary>
        /// Returns default(DateTime), which is DateTime.MinValue, when there are no points. Callers
        /// must tell that apart from a real time.
        /// </summary>
        public DateTime get_last_DateTime()
        {
            if (get_count() > 0)
                return scales[scales.Count - 1];

            return new DateTime();
        }

        public new void clear()
        {
            scales.Clear();
        }

        /// <summary>
        /// Copies element by element into the existing list, so the axis keeps its own list.
        /// set_scales instead adopts the caller's list.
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
        /// Copies the date list and then adds points every 10 seconds across each span. A span of
        /// exactly one minute gives 7 points (offsets 0, 10 … 60). A point is appended only if it
        /// is later than the current last point, so the list stays ascending and overlapping spans
        /// add nothing already covered.
        /// </summary>
        public void set_trading_session_collection_by_date_list_in_supertrade(List<DateTime> tsc, TradeTimeSpanCollection trade_time_spans)
        {
            scales.Clear();
            foreach (DateTime ts in tsc)
            {
                scales.Add(ts);
            }
            foreach (TradeTimeSpan tts in trade_time_spans)
            {
                // The total is a double while the loop counter is an int, and the test is
                // inclusive. The span's stop is included whenever the length is a multiple of 10
                // seconds.
                double count = (tts.stop - tts.start).TotalSeconds;
                for (int i = 0; i <= count; i += 10)
                {
                    DateTime dt = tts.start.AddSeconds(i);
                    if (scales.Count <= 0 || dt > scales[scales.Count - 1])
                    {
                        scales.Add(dt);
                    }
                }
            }

        }

        /// <summary>
        /// Splits the points into sections and returns each section's length as a difference of
        /// indices. A section closes at a gap of more than one minute, or at a point on minute 0 or
        /// 30, but only once at least min_section_count points have been counted. For example, with
        /// min_section_count 5 and one-minute points from 09:30 to 10:00 (31 points), 09:30 does
        /// not close because only one point is counted. 10:00 closes with 30, and the result is
        /// [30]. An empty list gives an empty result.
        /// </summary>
        public List<double> get_trading_session_collection_list(int min_section_count)
        {
            List<double> new_trade_time_spans = new List<double>();

            if (scales.Count <= 0)
            {
                return new_trade_time_spans;
            }

            var current_section_count = 0;
            var current_target_index = 0;
            // Index at which the previous section closed; every reported length is measured from
            // here.
            int last_trade_time_span_warehouse = 0;

            foreach (DateTime ts in scales)
            {
                if (current_target_index > 0)
                {
                    var previous_dt = scales[current_target_index - 1];

                    // Duration makes the gap positive whatever the order of the two points.
                    var seconds = ts.Subtract(previous_dt).Duration();
                    if (seconds.TotalMinutes > 1)
                    {
                        // A gap point is never counted into the section itself, because the loop
                        // continues before the counter increases. A gap also closes nothing while
                        // fewer than min_section_count points have been counted.
                        if (current_section_count >= min_section_count)
                        {


                            new_trade_time_spans.Add(current_target_index - last_trade_time_span_warehouse);
                            last_trade_time_span_warehouse = current_target_index;
                            current_section_count = 0;
                        }
                        current_target_index++;
                        continue;
                    }
                }
                current_section_count++;

                // Only whole and half hours close a section on the time rule. A minute-15 point
                // never does, however many points came before it.
                if ((current_section_count >= min_section_count) && ts.Minute % 30 == 0)
                {

                    new_trade_time_spans.Add(current_target_index - last_trade_time_span_warehouse);
                    last_trade_time_span_warehouse = current_target_index;
                    current_section_count = 0;
                    current_target_index++;
                    continue;
                }
                current_target_index++;
            }

            // A trailing partial section is reported up to the last index, which is one less than
            // the index counter at this point.
            if (current_section_count > 0)
            {
                new_trade_time_spans.Add((current_target_index - 1) - last_trade_time_span_warehouse);
            }


            return new_trade_time_spans;
        }

        /// <summary>
        /// Adds minute points for each span on top of the current list, then removes duplicates.
        /// Distinct keeps each first occurrence in its original order, and no sort is applied.
        /// Spans earlier than points already present therefore end up after them.
        /// </summary>
        public void set_trading_session_collection_no_clear(TradeTimeSpanCollection trade_time_spans)
        {
            foreach (TradeTimeSpan tts in trade_time_spans)
            {
                double count = (tts.stop - tts.start).TotalMinutes;
                for (int i = 0; i <= count; ++i)
                {
                    scales.Add(tts.start.AddMinutes(i));
                }
            }

            var filtered_scales = scales.Distinct().ToList();

            scales.Clear();
            foreach (DateTime item in filtered_scales)
            {
                scales.Add(item);
            }
        }
        /// <summary>
        /// null empties the current list. Any other list is adopted by reference, so later changes
        /// made through either reference are seen by both.
        /// </summary>
        public void set_scales(List<DateTime> sc)
        {
            if (sc == null)
                scales.Clear();
            else
                scales = sc;
        }

        /// <summary>
        /// Returns the live list rather than a copy; get_list_times does the same.
        /// </summary>
        public List<DateTime> get_scales()
        {
            return scales;
        }

        public void SetTickmins(int tickMins)
        {
            _tickMins = tickMins;
        }

        /// <summary>
        /// A null collection is ignored and leaves both the points and the stored spans as they
        /// were. Otherwise the points are rebuilt minute by minute from each span, ends included. A
        /// 09:30–11:30 span gives 121 points. Two spans that share an endpoint produce that minute
        /// twice, unlike set_trading_session_collection_no_clear.
        /// </summary>
        public void set_trading_session_collection(TradeTimeSpanCollection tsc)
        {
            if (tsc == null)
                return;
            scales.Clear();
            // Kept for CaculateGridLines, which marks the stops of these spans as thick lines.
            _TradeTimeSpanCollection = tsc;

            foreach (TradeTimeSpan tts in (List<TradeTimeSpan>)tsc)
            {
                add_continous_range_by_minute(tts.start, tts.stop);
            }
        }

        /// <summary>
        /// Both ends are included and a fractional last minute is dropped. From 09:30:00 to
        /// 09:32:30 the count is 2.5, which gives 09:30, 09:31 and 09:32. An end earlier than the
        /// start gives a negative count and adds nothing.
        /// </summary>
        public void add_continous_range_by_minute(DateTime begin_date, DateTime end_date)
        {
            double count = (end_date - begin_date).TotalMinutes;
            for (int i = 0; i <= count; ++i)
            {
                scales.Add(begin_date.AddMinutes(i));
            }
        }

        /// <summary>
        /// Same rule per second: 10:00:00 to 10:00:05 adds 6 points, and a reversed range adds
        /// none.
        /// </summary>
        public void add_continous_range_by_second(DateTime begin_date, DateTime end_date)
        {
            double count = (end_date - begin_date).TotalSeconds;
            for (int i = 0; i <= count; ++i)
            {
                scales.Add(begin_date.AddSeconds(i));
            }
        }

        /// <summary>
        /// The two minute families show hour and minute; every other family shows only the month
        /// number.
        /// </summary>
        public override string on_label_convert(DateTime scale)
        {
            if (family == chart_family.minute || family == chart_family.follow_minute)
            {
                return scale.ToString("HH:mm");
            }
            else
            {
                return scale.ToString("MM");
            }
        }

        /// <summary>
        /// When false, plot_to_dc skips the label at the last ratio in the minute and follow_minute
        /// branches.
        /// </summary>
        bool _show_last = true;
        public bool show_last
        {
            get
            {
                return _show_last;
            }
            set
            {
                _show_last = value;
            }
        }

        /// <summary>
        /// Set by CaculateGridLines to the one-based position of the 10:15 candidate on a days
        /// axis. It stays -1 until then and is not reset between calls.
        /// </summary>
        public int special_index = -1;
        /// <summary>
        /// Bar width and gap used by the daily branch of plot_to_dc to place a label over bar n at
        /// 3 + n*(width+gap) + left + width/2.
        /// </summary>
        double m_stick_width = 5;
        double m_stick_interval = 2;
        /// <summary>
        /// Reports non-empty whatever the point count, unlike the public is_empty method above.
        /// </summary>
        bool ISeriesData.is_empty
        {
            get { return false; }
        }

        public double stick_width
        {
            get
            {
                return m_stick_width;
            }
            set
            {
                m_stick_width = value;
            }
        }

        public double stick_interval
        {
            get
            {
                return m_stick_interval;
            }
            set
            {
                m_stick_interval = value;
            }
        }
        /// <summary>
        /// Selects the thinning rules in CaculateTimesText and CaculateGridLines, which read the
        /// field directly, and decides ShouldUseFutures.
        /// </summary>
        datetime_axis_type _AxisType;
        public datetime_axis_type AxisType
        {
            get
            {
                return _AxisType;
            }
            set
            {
                _AxisType = value;
            }
        }
        public delegate_location_cross event_location_cross
        {
            set { _event_location_cross = value; }
        }
        public DateTime follow_location_datetime = DateTime.MinValue;
        delegate_location_cross _event_location_cross;
        bool _isSHfundBond = false;
        public bool isSHfundBond
        {
            get
            {
                return this._isSHfundBond;
            }
            set
            {
                this._isSHfundBond = value;
            }
        }

        /// <summary>
        /// 计算综合多日图中特殊时间点
        /// </summary>
        /// <param name="ratios"></param>
        /// <param name="plot_area"></param>
        /// <returns></returns>
        public List<double> CaculateMulityTimesTextNormal(List<double> ratios, Rect plot_area)
        {
            // First keeps the incoming ratios. When the width per day is under 400 it drops every
            // odd position: with width 1000 and 3 days, 333 per day keeps positions 0, 2 and 4.
            List<double> special_time = new List<double>();
            int c = 0;
            foreach (double b in ratios)
            {
                //缩小标签显示密度
                if (plot_area.Width / mulity_count < 400 && c % 2 != 0)
                {
                    c++;
                    continue;
                }
                special_time.Add(b);
                c++;
            }

            // Distinct calendar days in scale order; the last entry is the final day.
            List<string> day_count = new List<string>();
            List<double> delete_list = new List<double>();

            // Rebuilt from scratch on every call, so labels only reflect the latest pass.
            mulity_show_day_index.Clear();
            // Adds the ratio of the first point of each calendar day. With two days of 240 points
            // each, this adds 0 and 240/480 = 0.5. IndexOf returns the first match, which is that
            // day's first point.
            foreach (DateTime scale in scales)
            {
                var day = scale.ToString("yyyyMMdd");
                if (day_count.Contains(day))
                    continue;
                day_count.Add(day);
                double tmp = (double)scales.IndexOf(scale) / (double)scales.Count;
                if (!special_time.Contains(tmp))
                    special_time.Add(tmp);
            }
            // Sorting puts each day's start ratio before any other ratio of the same day, so it is
            // the one that registers the day below.
            special_time.Sort();
            foreach (double this_time in special_time)
            {
                // Rounding maps a ratio back to the point it came from: 0.5 with 480 points gives
                // index 240.
                int index = (int)Math.Round(this_time * scales.Count, MidpointRounding.AwayFromZero);
                var day = scales[index].ToString("yyyyMMdd");
                // The first ratio seen for a day registers that day with its index. Later ratios
                // of the same day are marked for removal, which leaves one label per day.
                if (day_count.Count == 0)
                {
                    return special_time;
                }
                else if (!mulity_show_day_index.Keys.Contains(day))
                { mulity_show_day_index.Add(day, new Dictionary<int, DateTime> { { index, default(DateTime) } }); }
                else
                    delete_list.Add(this_time);
                // Ratios falling in the final day are taken back off the removal list, so the last
                // day keeps all of its labels and not only its start.
                if (day == day_count[day_count.Count - 1] && delete_list.Contains(this_time))
                {
                    delete_list.Remove(this_time);
                }
            }
            foreach (double delete_time in delete_list)
            {
                special_time.Remove(delete_time);
            }
            return special_time;
        }
        public List<double> CaculateMulityTimesText(List<double> ratios, Rect plot_area)
        {
            if (ShouldUseFutures)
                return CaculateMulityTimesTextFuture(ratios, plot_area);
            else
                return CaculateMulityTimesTextNormal(ratios, plot_area);
        }
        /// <summary>
        /// Starts from the last incoming ratio, or 0 when there are none, and adds the ratio of
        /// every point that is a key of FutureFirstIndex. Ratios that do not land on such a key are
        /// removed, except those after the latest key. Finally mulity_show_day_index maps each
        /// key's full timestamp to its index and label date.
        /// </summary>
        public List<double> CaculateMulityTimesTextFuture(List<double> ratios, Rect plot_area)
        {
            List<double> special_time = new List<double>();
            special_time.Add(ratios.LastOrDefault());

            List<double> delete_list = new List<double>();
            mulity_show_day_index.Clear();

            if (FutureFirstIndex == null)
                FutureFirstIndex = new SortedDictionary<DateTime, DateTime>();

            // Points missing from FutureFirstIndex add nothing here; duplicate ratios are added
            // once.
            foreach (DateTime scale in scales)
            {
                if (!FutureFirstIndex.ContainsKey(scale))
                    continue;
                double tmp = (double)scales.IndexOf(scale) / (double)scales.Count;
                if (!special_time.Contains(tmp))
                    special_time.Add(tmp);
            }

            special_time.Sort();
            foreach (double this_time in special_time)
            {
                int index = (int)Math.Round(this_time * scales.Count, MidpointRounding.AwayFromZero);
                // A ratio of 1.0 with 100 points rounds to index 100 and is clamped to 99.
                if (index > scales.Count - 1)
                    index = scales.Count - 1;
                // With no points the clamp gives -1, so the method returns here before any
                // indexing.
                if (scales.Count == 0)
                {
                    return special_time;
                }

                var day = scales[index];
                // Positions that are not keys are only candidates for removal; the next step may
                // keep some of them.
                if (!FutureFirstIndex.ContainsKey(day))
                    delete_list.Add(this_time);
            }

            // The loop below removes from delete_list, so it walks a copy; changing a list while
            // enumerating it throws.
            var delete_list_copy = delete_list.ToList();
            // A SortedDictionary's last entry has the greatest key. FindIndex gives the position
            // of that latest key in scales, or -1 if it is not present.
            var last_index_of_first_item = scales.FindIndex(item => item == FutureFirstIndex.LastOrDefault().Key);

            // Candidates lying after the latest key are kept, so labels past the final marked
            // point survive. Only those at or before it are removed.
            foreach (double this_time in delete_list_copy)
            {
                var starting_index_of_this_time_ratio = (int)Math.Round(this_time * scales.Count, MidpointRounding.AwayFromZero);
                if (starting_index_of_this_time_ratio > last_index_of_first_item && delete_list.Contains(this_time))
                    delete_list.Remove(this_time);
            }

            foreach (double delete_time in delete_list)
            {
                special_time.Remove(delete_time);

            }

            // Keys use seconds precision so that several marked points on one calendar day stay
            // apart. Keys that are not in scales are skipped.
            foreach (var item in FutureFirstIndex)
            {
                var day_string = item.Key.ToString("yyyyMMddHHmmss");
                if (!mulity_show_day_index.ContainsKey(day_string) && scales.IndexOf(item.Key) >= 0)
                    mulity_show_day_index.Add(day_string, new Dictionary<int, DateTime> { { scales.IndexOf(item.Key), item.Value } });
            }

            return special_time;
        }
        /// <summary>
        /// Two passes. The first collects candidate positions: the first point, the last point, and
        /// each whole or half hour that directly follows the previous point. The second pass keeps
        /// a subset that depends on the axis type and plot width. special_time and list_ti are
        /// filled together, so the same position refers to the same candidate in both. need_del
        /// collects the ratios that are returned.
        /// </summary>
        public List<double> CaculateTimesText(Rect plot_area)
        {
            List<double> special_time = new List<double>();
            double count = 0;
            DateTime last_time = default;
            string last_hours = string.Empty;
            List<DateTime> list_ti = new List<DateTime>();
            // The loop keeps its own position counter as a double, so count / scales.Count below
            // is a floating division: 60 of 240 gives 0.25.
            foreach (DateTime scale in scales.ToList())
            {
                string scale_hours = scale.ToString("HH:mm");
                // last_time starts at default(DateTime), which matters only for the first point,
                // and that point passes through the count == 0 test.
                if ((scale.Minute == 0 || scale.Minute == 30) || (count == scales.Count - 1) || count == 0)
                {
                    TimeSpan step = scale - last_time;
                    // The follow_minute family never gets a 13:00 candidate. last_time still moves
                    // on so that the next step is measured from it.
                    if (family == chart_family.follow_minute)
                    {
                        if (scale_hours == "13:00")
                        {
                            last_time = scale;
                            count++;
                            continue;
                        }

                    }
                    if (scale_hours != last_hours)
                    {
                        // Only the Minutes and Hours components of the step are tested. After an
                        // 11:30 point, a 13:00 point has a step of 1 h 30 min and is not added.
                        if ((step.Minutes <= 1 && step.Hours == 0) || count == 0 || count == scales.Count - 1)
                        {
                            special_time.Add(count / scales.Count);
                            list_ti.Add(scale);
                            last_hours = scale_hours;
                        }
                    }
                }
                last_time = scale;
                count++;
            }

            // From here count is the position within special_time, not within scales.
            count = 0;
            List<double> need_del = new List<double>();
            // Wider than 400 keeps positions 0, 4, 8 and so on. When narrower, it keeps every 8th
            // with at least 15 candidates, otherwise every 2nd.
            if (_AxisType.Equals(datetime_axis_type.future_real_day))
            {
                foreach (double time in special_time)
                {
                    if (plot_area.Width > 400)
                    {
                        if (count % 4 == 0)
                        {
                            need_del.Add(time);
                            count++;
                        }
                        else
                        {
                            count++;
                            continue;
                        }
                    }
                    else
                    {
                        if (special_time.Count >= 15)
                        {
                            if (count % 8 == 0)
                            {
                                need_del.Add(time);
                                count++;
                            }
                            else
                            {
                                count++;
                                continue;
                            }
                        }
                        else
                        {
                            if (count % 2 == 0)
                            {
                                need_del.Add(time);
                                count++;
                            }
                            else
                            {
                                count++;
                                continue;
                            }
                        }
                    }
                }
            }
            else if (_AxisType.Equals(datetime_axis_type.no_trade_times))
            {
                // The last candidate is kept only when it sits at position 0 or 1. Other positions
                // keep every 2nd when wide, every 4th when narrow with fewer than 15 candidates,
                // and every 8th otherwise.
                foreach (double time in special_time)
                {
                    if (count == special_time.Count - 1)
                    {
                        if (count < 2)
                            need_del.Add(time);
                        count++;
                        continue;
                    }
                    else
                    {
                        if (plot_area.Width > 400)
                        {
                            if (count % 2 == 0)
                            {
                                need_del.Add(time);
                                count++;
                            }
                            else
                            {
                                count++;
                                continue;
                            }
                        }
                        else
                        {
                            if (special_time.Count < 15)
                            {
                                if (count % 4 == 0)
                                {
                                    need_del.Add(time);
                                    count++;
                                }
                                else
                                {
                                    count++;
                                    continue;
                                }
                            }
                            else if (count % 8 == 0)
                            {
                                need_del.Add(time);
                                count++;
                            }
                            else
                            {

                                count++;
                                continue;
                            }
                        }
                    }
                }
                // After the loop count equals the candidate total. When the last candidate was not
                // kept it is appended anyway. If it is under 30 minutes after the candidate before
                // it, the most recently kept ratio is dropped first. Example: 10 wide candidates
                // keep 0, 2, 4, 6 and 8; if 8 and 9 are 20 minutes apart the result becomes 0, 2,
                // 4, 6, 9.
                if (count > 2 && !need_del.Contains(special_time[(int)count - 1]))
                {
                    TimeSpan dateDiff = list_ti[(int)count - 1] - list_ti[(int)count - 2];
                    if (dateDiff.TotalMinutes < 30)
                    {
                        need_del.RemoveAt(need_del.Count - 1);
                    }
                    need_del.Add(special_time[(int)count - 1]);
                }
            }
            else if (_AxisType.Equals(datetime_axis_type.minutes5))
            {
                // Narrower than 400 keeps positions 0, 2 and 5 among the first six, then odd
                // positions and the last one. With 10 candidates that gives 0, 2, 5, 7, 9. Wide
                // plots keep every candidate.
                foreach (double time in special_time)
                {
                    if (plot_area.Width < 400)
                    {
                        if (count <= 5)
                        {
                            if (count == 0 || count == 2 || count == 5)
                            {
                                need_del.Add(time);
                                count++;
                            }
                            else
                            {
                                count++;
                                continue;
                            }
                        }
                        else
                        {
                            if (count % 2 == 0 && count != special_time.Count - 1)
                            {

                                count++;
                                continue;
                            }
                            else
                            {
                                need_del.Add(time);
                                count++;
                            }
                        }
                    }
                    else
                    {
                        need_del.Add(time);
                        count++;
                    }
                }
            }
            else if (_AxisType.Equals(datetime_axis_type.twelve_hours))
            {
                // Wide plots keep every 2nd position. Narrow ones keep fixed positions 0, 4, 8, 13
                // and 18 plus the last.
                foreach (double time in special_time)
                {
                    if (plot_area.Width > 400)
                    {
                        if (count % 2 == 0)
                        {
                            need_del.Add(time);
                            count++;
                        }
                        else
                        {
                            count++;
                            continue;
                        }
                    }
                    else
                    {
                        if (count == 0 || count == 4 || count == 8 || count == 13 || count == 18 || count == special_time.Count - 1)
                        {
                            need_del.Add(time);
                            count++;
                        }
                        else
                        {
                            count++;
                            continue;
                        }
                    }
                }
            }
            else if (_AxisType.Equals(datetime_axis_type.days) || _AxisType.Equals(datetime_axis_type.week) || _AxisType.Equals(datetime_axis_type.weeks))
            {
                // Keeps every 3rd position when there are more than 16 candidates and every 2nd
                // otherwise, but only when the plot is narrower than 600; wider plots keep all.
                foreach (double time in special_time.ToList())
                {
                    var interval = special_time.Count > 16 ? 3 : 2;
                    if (plot_area.Width < 600 && count % interval != 0)
                    {
                        count++;
                    }
                    else
                    {
                        need_del.Add(time);
                        count++;
                    }
                }
            }
            else if (_AxisType.Equals(datetime_axis_type.year))
            {
                // Under 500 wide keeps even positions only; otherwise every candidate.
                foreach (double time in special_time)
                {
                    if (plot_area.Width < 500)
                    {
                        if (count % 2 == 0)
                        {
                            need_del.Add(time);
                            count++;
                        }
                        else
                        {
                            count++;
                            continue;
                        }
                    }
                    else
                    {
                        need_del.Add(time);
                        count++;
                    }
                }
            }
            else if (_AxisType.Equals(datetime_axis_type.minutes15))
            {
                // Narrow plots first skip odd positions. Then any candidate less than 30 minutes
                // after the previous candidate in list_ti is skipped, whether or not that previous
                // one was kept. The same last-candidate fix-up as no_trade_times follows.
                foreach (double time in special_time)
                {
                    if (plot_area.Width < 400 && count % 2 != 0)
                    {
                        count++;
                        continue;
                    }
                    if (count != 0)
                    {
                        TimeSpan dateDiff = list_ti[(int)count] - list_ti[(int)count - 1];
                        if (dateDiff.TotalMinutes < 30)
                        {
                            count++;
                            continue;
                        }
                    }
                    need_del.Add(time);
                    count++;
                }
                if (count > 2 && !need_del.Contains(special_time[(int)count - 1]))
                {
                    TimeSpan dateDiff = list_ti[(int)count - 1] - list_ti[(int)count - 2];
                    if (dateDiff.TotalMinutes < 30)
                    {
                        need_del.RemoveAt(need_del.Count - 1);
                    }
                    need_del.Add(special_time[(int)count - 1]);
                }

            }
            else
            {
                // Any other axis type keeps even positions when narrower than 400 and every
                // candidate otherwise.
                foreach (double time in special_time)
                {
                    if (plot_area.Width < 400)
                    {
                        if (count % 2 == 0)
                        {
                            need_del.Add(time);
                            count++;
                        }
                        else
                        {
                            count++;
                            continue;
                        }
                    }
                    else
                    {
                        need_del.Add(time);
                        count++;
                    }
                }
            }
            // With at least 3 kept ratios only the first, the last and an exact middle are
            // returned. The middle exists only for an odd total: 5 keeps positions 0, 2 and 4,
            // while 4 keeps only 0 and 3. Fewer than 3 are returned unchanged.
            if (IsMiniApp)
            {
                int times = need_del.Count;
                List<double> list_add = new List<double>();
                if (times >= 3)
                {
                    for (int x = 0; x < times; x++)
                    {
                        if (x == 0 || x == times - 1 || (x * 2 + 1 == times))
                        {
                            list_add.Add(need_del[x]);
                        }
                    }
                    return list_add;
                }
            }
            return need_del;
        }
        /// <summary>
        /// Builds grid line positions with the same candidate rules as CaculateTimesText, minus the
        /// 13:00 skip. It adds a 10:15 point on a days axis and the stops of all but the last
        /// trading span. Those stops are also appended to the caller's list_need_thick, which is
        /// added to and never cleared. Thick positions can survive the thinning when the KEY_5
        /// special config is on for the minute family.
        /// </summary>
        public List<double> CaculateGridLines(Rect plot_area, ref List<double> list_need_thick)
        {
            try
            {
                //去除圆底盘x轴对主轴x轴的干扰
                if (family == chart_family.radar_chart || family == chart_family.data_board_chart)
                {
                    // These two families take their layout from Misc.average_layout instead of the
                    // scale points.
                    return Misc.average_layout(1u);
                }
                List<double> special_time = new List<double>();
                double count = 0;
                DateTime last_time = default;
                string last_hours = string.Empty;
                List<DateTime> list_ti = new List<DateTime>();
                foreach (DateTime scale in scales)
                {
                    string scale_hours = scale.ToString("HH:mm");
                    if ((scale.Minute == 0 || scale.Minute == 30) || (count == scales.Count - 1) || count == 0)
                    {
                        TimeSpan step = scale - last_time;
                        if (scale_hours != last_hours)
                        {
                            if ((step.Minutes <= 1 && step.Hours == 0) || count == 0 || count == scales.Count - 1)
                            {
                                special_time.Add(count / scales.Count);
                                list_ti.Add(scale);
                                last_hours = scale_hours;
                            }
                        }
                    }
                    // On a days axis every 10:15 point becomes a candidate, added even if it
                    // duplicates another rule, and its one-based position is stored in
                    // special_index.
                    if (scale.Minute == 15 && scale.Hour == 10 && _AxisType.Equals(datetime_axis_type.days))
                    {
                        special_time.Add(count / scales.Count);
                        list_ti.Add(scale);
                        special_index = special_time.Count;
                    }

                    // The last span is left out, so only boundaries between sessions are marked.
                    // With spans 09:30–11:30 and 13:00–15:00, only the 11:30 point becomes thick.
                    for (int i = 0; i < _TradeTimeSpanCollection.Count - 1; ++i)
                    {
                        if (_TradeTimeSpanCollection[i].stop == scale)
                        {
                            list_need_thick.Add(count / scales.Count);
                            // A future_real_day axis marks the boundary as thick without adding a
                            // normal candidate. Elsewhere the boundary becomes a candidate unless
                            // that ratio is already present.
                            if (!_AxisType.Equals(datetime_axis_type.future_real_day) && !(special_time.Contains(count / scales.Count)))
                            {
                                special_time.Add(count / scales.Count);
                                list_ti.Add(scale);
                            }

                        }
                    }
                    last_time = scale;
                    count++;
                }

                count = 0;
                List<double> need_del = new List<double>();
                if (_AxisType.Equals(datetime_axis_type.future_real_day))
                {
                    foreach (double time in special_time)
                    {
                        // On this axis thick positions and the last candidate are kept whatever
                        // their position. The others follow every 4th when wide and every 8th when
                        // narrow with 15 or more candidates. When narrow with fewer than 15,
                        // everything is kept.
                        if (!(list_need_thick).Contains(time))
                        {
                            if (plot_area.Width > 400)
                            {
                                if (count % 4 != 0 && count != special_time.Count - 1)
                                {
                                    count++;
                                    continue;
                                }
                            }
                            else
                            {
                                if (special_time.Count >= 15 && (count % 8 != 0 && count != special_time.Count - 1))
                                {
                                    count++;
                                    continue;
                                }
                            }
                        }
                        need_del.Add(time);
                        count++;
                    }
                }
                else if (_AxisType.Equals(datetime_axis_type.no_trade_times))
                {
                    // Same spacing as the label pass, except the last candidate is kept at any
                    // total and there is no fix-up after the loop.
                    foreach (double time in special_time)
                    {
                        if (count == special_time.Count - 1)
                        {
                            need_del.Add(time);
                            count++;
                            continue;
                        }
                        else
                        {
                            if (plot_area.Width > 400)
                            {
                                if (count % 2 == 0 || count == special_time.Count - 1)
                                {
                                    need_del.Add(time);
                                    count++;
                                }
                                else
                                {
                                    count++;
                                    continue;
                                }
                            }
                            else
                            {
                                if (special_time.Count < 15)
                                {
                                    if (count % 4 == 0 || count == special_time.Count - 1)
                                    {
                                        need_del.Add(time);
                                        count++;
                                    }
                                    else
                                    {
                                        count++;
                                        continue;
                                    }
                                }
                                else if (count % 8 == 0 || count == special_time.Count - 1)
                                {
                                    need_del.Add(time);
                                    count++;
                                }
                                else
                                {

                                    count++;
                                    continue;
                                }
                            }
                        }
                    }
                }
                else if (_AxisType.Equals(datetime_axis_type.minutes5))
                {
                    // Identical to the minutes5 label rule, so grid lines and labels fall on the
                    // same positions.
                    foreach (double time in special_time)
                    {
                        if (plot_area.Width < 400)
                        {
                            if (count <= 5)
                            {
                                if (count == 0 || count == 2 || count == 5)
                                {
                                    need_del.Add(time);
                                    count++;
                                }
                                else
                                {
                                    count++;
                                    continue;
                                }
                            }
                            else
                            {
                                if (count % 2 == 0 && count != special_time.Count - 1)
                                {

                                    count++;
                                    continue;
                                }
                                else
                                {
                                    need_del.Add(time);
                                    count++;
                                }
                            }
                        }
                        else
                        {
                            need_del.Add(time);
                            count++;
                        }
                    }
                }
                else if (_AxisType.Equals(datetime_axis_type.twelve_hours))
                {
                    foreach (double time in special_time)
                    {
                        // Wide plots keep every candidate. Narrow plots keep positions 0, 4, 8, 13
                        // and 18 and the last one; any other position is kept only under the
                        // exception below.
                        if (!(plot_area.Width > 400)
                            && count != 0 && count != 4 && count != 8 && count != 13 && count != 18 && count != special_time.Count - 1)
                        {
                            // The skip is avoided only when the KEY_5 config is on, the family is
                            // minute, and this ratio is a session boundary. All three must hold.
                            if (!Helpers.GetSpecialConfig(Functions.KEY_5, false)
                                || family != chart_family.minute
                                || (!list_need_thick.Contains(time)))
                            {
                                count++;
                                continue;
                            }
                        }
                        need_del.Add(time);
                        count++;
                    }
                }
                else if (_AxisType.Equals(datetime_axis_type.year))
                {
                    // Under 500 wide keeps even positions and the last one, plus thick boundaries
                    // under the KEY_5 exception; wider plots keep all.
                    foreach (double time in special_time)
                    {
                        if (plot_area.Width < 500)
                        {
                            if (!Helpers.GetSpecialConfig(Functions.KEY_5, false)
                                    || family != chart_family.minute
                                    || (!list_need_thick.Contains(time)))
                            {
                                if (count % 2 != 0 && count != special_time.Count - 1)
                                {
                                    count++;
                                    continue;
                                }
                            }

                        }
                        need_del.Add(time);
                        count++;
                    }
                }
                else if (_AxisType.Equals(datetime_axis_type.minutes15))
                {
                    foreach (double time in special_time)
                    {
                        if (plot_area.Width < 400)
                        {
                            if (!Helpers.GetSpecialConfig(Functions.KEY_5, false)
                                    || family != chart_family.minute
                                    || (!list_need_thick.Contains(time)))
                            {
                                if (count % 2 != 0 && count != special_time.Count - 1)
                                {
                                    count++;
                                    continue;
                                }
                            }

                        }
                        // Applied after the width test, so even a thick boundary is dropped when
                        // it is less than 30 minutes after the previous candidate.
                        if (count != 0)
                        {
                            TimeSpan dateDiff = list_ti[(int)count] - list_ti[(int)count - 1];
                            if (dateDiff.TotalMinutes < 30)
                            {
                                count++;
                                continue;
                            }
                        }
                        need_del.Add(time);
                        count++;
                    }
                    // Same fix-up as in the label pass: the last candidate is forced in, and it
                    // replaces the previously kept ratio when the two are under 30 minutes apart.
                    if (count > 2 && !need_del.Contains(special_time[(int)count - 1]))
                    {
                        TimeSpan dateDiff = list_ti[(int)count - 1] - list_ti[(int)count - 2];
                        if (dateDiff.TotalMinutes < 30)
                        {
                            need_del.RemoveAt(need_del.Count - 1);
                        }
                        need_del.Add(special_time[(int)count - 1]);
                    }
                }
                else
                {
                    // Other axis types keep even positions and the last when narrower than 400,
                    // with the KEY_5 exception; otherwise all.
                    foreach (double time in special_time)
                    {
                        if (plot_area.Width < 400)
                        {
                            if (!Helpers.GetSpecialConfig(Functions.KEY_5, false)
                                    || family != chart_family.minute
                                    || (!list_need_thick.Contains(time)))
                            {
                                if (count % 2 != 0 && count != special_time.Count - 1)
                                {
                                    count++;
                                    continue;
                                }
                            }

                        }
                        need_del.Add(time);
                        count++;
                    }
                }
                // Multi-day charts reduce the grid lines further, through the futures or per-day
                // rules.
                if (is_mulity_trend)
                {
                    need_del = CaculateMulityTimesText(need_del, plot_area);
                }
                return need_del;
            }
            catch (Exception)
            {
                // Any exception yields no grid lines at all. Entries already appended to
                // list_need_thick stay there.
                return new List<double>();
            }
        }

        /// <summary>
        /// 以某一周期计算索引画线比例
        /// </summary>
        /// <param name="period">周期</param>
        /// <returns></returns>
        public List<int> CaculateUnderDayPeriodRatio(Period period)
        {
            // Returns the indexes where the day of month changes. The first point is included only
            // when its time matches the first bar of the given period. For five_min a first point
            // at 09:35 gives index 0; for any other period it is left out. The day is compared by
            // number only, without month or year.
            List<int> special_time = new List<int>();
            int count = 0;
            int last_day = -1;
            foreach (DateTime scale in scales)
            {
                int day = scale.Day;
                if (last_day != day)
                {
                    // Index 0 always starts a new day because last_day starts at -1. That case is
                    // filtered by period, and later day changes are added unconditionally.
                    if (count == 0)
                    {
                        if (period == Periods.one_min)
                        {
                            if (scale.Minute == 30 && scale.Hour == 9)
                                special_time.Add(count);
                        }
                        else if (period == Periods.five_min)
                        {
                            if (scale.Minute == 35 && scale.Hour == 9)
                                special_time.Add(count);
                        }
                        else if (period == Periods.fifteen_min)
                        {
                            if (scale.Minute == 45 && scale.Hour == 9)
                                special_time.Add(count);
                        }
                        else if (period == Periods.thirty_min)
                        {
                            if (scale.Minute == 0 && scale.Hour == 10)
                                special_time.Add(count);
                        }
                        else if (period == Periods.sixty_min)
                        {
                            if (scale.Minute == 30 && scale.Hour == 10)
                                special_time.Add(count);
                        }
                    }
                    else
                    {
                        special_time.Add(count);
                    }
                }
                last_day = day;
                count++;
            }
            return special_time;
        }

        public override void plot_to_dc(DrawingContext dc, Rect relative_rect, axis_position position, List<double> ratios)
        {
            // Each family draws its own way. The minute and follow_minute branches ignore the
            // incoming ratios and recompute them from CaculateTimesText. The section and data
            // board branches draw fixed text, and every other family labels scale points directly.
            Rect r = relative_rect;
            double ratio = 0;

            if (family == chart_family.minute)
            {
                int count = 0;
                ratios = CaculateTimesText(relative_rect);

                if (is_mulity_trend)
                {
                    ratios = CaculateMulityTimesText(ratios, relative_rect);
                }
                foreach (double date in ratios)
                {
                    // On a minutes5 axis the last ratio never gets a label. It is the final
                    // element, so skipping it without counting changes nothing else.
                    if (_AxisType.Equals(datetime_axis_type.minutes5) && (count == ratios.Count - 1))
                    {
                        continue;
                    }

                    ratio = date;

                    // count moves only when this block runs. It therefore tracks each label's
                    // position in ratios, which IsMiniApp alignment and the show_last test rely
                    // on.
                    if (show_last || (count != (ratios.Count - 1)))
                    {
                        Point pt_from;
                        pt_from = new Point();

                        Point pt_to;
                        pt_to = new Point();

                        // Only a bottom axis draws text. The count still advances for other
                        // positions.
                        if (position == axis_position.bottom)
                        {
                            pt_from.X = r.Width * ratio + r.Left;
                            pt_from.Y = r.Top;
                            pt_to.X = pt_from.X;
                            pt_to.Y = pt_from.Y + 4;
                            // ratio_to_value turns the position back into a point time for
                            // formatting.
                            DateTime time = ratio_to_value(ratio);
                            string s = string.Empty;
                            if (is_mulity_trend)
                            {
                                s = mulity_on_label_convert(time);
                            }
                            else
                            {
                                s = on_label_convert(time);
                            }
                            FormattedText text = Theme.Fonts.MakeFormattedText(s, Theme.Brushes[BrushKeys.Gray8], Constants.LabelFontSize);
                            Point p = new Point();
                            if (IsMiniApp)
                            {
                                // Example with a 40 px label at tick x = 200: the first label
                                // starts at 200, the last ends at 200 (x = 160), and the others
                                // are centered (x = 180). The text is also lifted to the axis top.
                                double x = count == 0 ? pt_from.X : count == ratios.Count - 1 ? pt_from.X - text.Width : pt_from.X - (text.Width / 2);
                                p = new Point(x, pt_to.Y - 4);
                            }
                            else
                            {
                                p = new Point(pt_from.X - (text.Width / 2), pt_to.Y);
                            }
                            // Major OS version 5 moves the text down by one pixel.
                            if (Environment.OSVersion.Version.Major == 5)
                            {
                                p.Y += 1;
                            }
                            dc.DrawText(text, p);
                        }
                        count++;
                    }
                }

            }
            else if (family == chart_family.section)
            {

                // The section family draws one label only: the tick minute count with a fixed
                // suffix, at the top-left of the area.
                string scale_string = _tickMins.ToString() + "分钟";
                FormattedText text = Theme.Fonts.MakeFormattedText(scale_string, Theme.Brushes[BrushKeys.Gray8], Constants.LabelFontSize);
                double from_y = r.Top + 5;
                Point p = new Point(r.Left, from_y);

                dc.DrawText(text, p);
            }

            else if (family == chart_family.data_board_chart)
            {
                // Nine buckets are drawn, one label each, in nine equal slots.
                string[] range_strings = { "≤-7", "-7~-5", "-5~-3", "-3~0", "0", "0~3", "3~5", "5~7", "≥7" };

                for (int i = 0; i < 9; i++)
                {
                    Point pt_from;
                    pt_from = new Point();

                    Point pt_to;
                    pt_to = new Point();

                    // Half a slot. Slot i is centered at interval*(2i+1) + left: with width 190
                    // the interval is 10, so label 0 centers at left + 10 and label 8 at left +
                    // 170.
                    double data_board_axis_x_interval = (relative_rect.Width - 10) / 18;

                    if (position == axis_position.bottom)
                    {
                        string s = range_strings[i];
                        // Estimates the text width as 6 px per character and centers on that
                        // estimate, with a 3 px nudge to the right.
                        int n = s.Length * 6;
                        pt_from.X = data_board_axis_x_interval * 2 * i + data_board_axis_x_interval + relative_rect.Left - n / 2 + 3;
                        pt_from.Y = r.Top;
                        pt_to.X = pt_from.X;
                        pt_to.Y = pt_from.Y + 4;
                        Point p = Misc.fix_point(pt_from);

                        FormattedText text = Theme.Fonts.MakeFormattedText(s, Theme.Brushes[BrushKeys.Gray8], 10);
                        Point point = new Point(p.X, pt_to.Y);
                        dc.DrawText(text, point);
                    }
                }
            }
            else if (family == chart_family.follow_minute)
            {
                ratios = CaculateTimesText(relative_rect);

                if (is_mulity_trend)
                {
                    ratios = CaculateMulityTimesText(ratios, relative_rect);
                }
                // aa holds the last drawn label point. Starting at the origin, it also suppresses
                // a first label whose left edge is under 30 px.
                Point aa = new Point(0, 0);
                foreach (double date in ratios)
                {
                    ratio = date;

                    if (show_last || (ratios.IndexOf(date) != (ratios.Count - 1)))
                    {
                        // A ratio of exactly 0, the first point, gets no label in this family.
                        if (date != 0)
                        {
                            Point pt_from;
                            pt_from = new Point();

                            Point pt_to;
                            pt_to = new Point();

                            if (position == axis_position.bottom)
                            {
                                pt_from.X = r.Width * ratio + r.Left;
                                pt_from.Y = r.Top;
                                pt_to.X = pt_from.X;
                                pt_to.Y = pt_from.Y + 4;
                                DateTime time = ratio_to_value(ratio);
                                string s = string.Empty;
                                if (is_mulity_trend)
                                {
                                    s = mulity_on_label_convert(time);
                                }
                                else
                                {
                                    s = on_label_convert(time);
                                }
                                // A 09:15 label is never drawn in follow_minute charts.
                                if (s == "09:15")
                                {
                                    continue;
                                }
                                FormattedText text = Theme.Fonts.MakeFormattedText(s, Theme.Brushes[BrushKeys.Gray8], Constants.LabelFontSize);

                                Point p = new Point(pt_from.X - (text.Width / 2), pt_to.Y);
                                // A label starting less than 30 px after the previous drawn label
                                // is dropped, so crowded labels are thinned from left to right.
                                if (p.X - aa.X < 30)
                                {
                                    continue;
                                }
                                else
                                {
                                    aa = p;
                                }
                                if (Environment.OSVersion.Version.Major == 5)
                                {
                                    p.Y += 1;
                                }
                                dc.DrawText(text, p);
                            }
                        }
                    }
                }
            }
            else
            {
                // The daily and other branch labels the first bar of each new day for minute
                // periods, each new year when the data covers at least three years, and otherwise
                // each new month.
                bool bFirst = true;
                int last_month = 0;
                double last_pos = 0;

                bool bShowYear = false;
                bool bMinuteChart = false;

                if (_period.IsMinute)
                { bMinuteChart = true; }

                // Counts changes of year in sequence order and stops at the third. Data covering
                // 2023, 2024 and 2025 switches to yearly labels.
                int OldYear = 0;
                int YearGroup = 0;
                foreach (DateTime time in scales)
                {
                    if (time.Year != OldYear)
                    {
                        YearGroup++;
                        OldYear = time.Year;
                        if (YearGroup >= 3)
                        {
                            bShowYear = true;
                            break;
                        }
                    }
                }

                int y = 0;
                int d = 0;
                int count = 0;

                // count is the bar index of the current point and is advanced on every path,
                // including skipped points, so the x formula places each label over its own bar.
                foreach (DateTime scale in scales)
                {
                    if (bMinuteChart)
                    {
                        if (scale.Day != d)
                        {
                            d = scale.Day;
                        }
                        else
                        {
                            count++;
                            continue;
                        }
                    }
                    else if (bShowYear)
                    {
                        if (scale.Year != y)
                        {
                            y = scale.Year;
                        }
                        else
                        {
                            count++;
                            continue;
                        }
                    }
                    else
                    {
                        if (scale.Month != last_month)
                        {
                            last_month = scale.Month;
                        }
                        else
                        {
                            count++;
                            continue;
                        }
                    }
                    string s;
                    // The first label and every yearly label carry the year; minute charts show
                    // month and day; the others show only the month.
                    if (bFirst || bShowYear)
                    {
                        s = scale.ToString("yyyy/MM");
                        bFirst = false;
                    }
                    else if (bMinuteChart)
                    {
                        s = scale.ToString("MM/dd");
                    }
                    else
                    {
                        s = scale.ToString("MM");
                    }

                    FormattedText text = Theme.Fonts.MakeFormattedText(s, Theme.Brushes[BrushKeys.Gray8], Constants.LabelFontSize);
                    // With the defaults 5 and 2, bar 10 at left 0 lands at 3 + 70 + 2.5 = 75.5.
                    double x = 3 + (count++) * (m_stick_width + m_stick_interval) + relative_rect.Left + m_stick_width / 2;
                    // A label within 50 px of the last drawn label is dropped. The first label
                    // is always drawn.
                    if (last_pos > 0 && x - last_pos < 50)
                    {
                        continue;
                    }
                    last_pos = x;

                    double from_y = r.Top + 5;

                    // The label is centered on the tick. A 5 px tick line is drawn from the axis
                    // top before the text.
                    Point p = new Point(Misc.fix_delta_value(x - text.Width / 2), from_y);
                    dc.DrawLine(Theme.Pens[PenKeys.DataUnchanged], Misc.fix_new_point(new Point(x, r.Top)), Misc.fix_new_point(new Point(x, r.Top + 5)));
                    dc.DrawText(text, p);
                }
            }
        }

        /// <summary>
        /// A point whose time equals the stored start point of any entry in mulity_show_day_index
        /// gets month and day. Futures axes use the stored label date and others use the point's
        /// own date; every other point gets hour and minute. Only the first pair of each inner
        /// dictionary is looked at.
        /// </summary>
        private string mulity_on_label_convert(DateTime time)
        {
            foreach (KeyValuePair<string, Dictionary<int, DateTime>> item in mulity_show_day_index)
            {
                var first = item.Value.FirstOrDefault();
                if (scales[first.Key].Equals(time))
                {
                    if (ShouldUseFutures)
                        return first.Value.ToString("MM/dd");
                    return time.ToString("MM/dd");
                }
            }
            return time.ToString("HH:mm");
        }

        /// <summary>
        /// An exact match returns the previous point; the first point maps to itself. A time not
        /// found returns the last point, and an empty list returns DateTime.MinValue.
        /// </summary>
        public DateTime get_pre_trade_date(DateTime date_time)
        {
            if (scales.Count < 1)
            {
                return new DateTime(1, 1, 1);

            }
            int count = 0;
            foreach (DateTime date in scales)
            {
                if (date_time == date)
                {
                    // For count 1 the test 0 > 0 fails, but index 0 is still the right previous
                    // point.
                    int index = (count - 1) > 0 ? (count - 1) : 0;
                    return scales[index];
                }
                count++;
            }
            return scales[scales.Count - 1];


        }

        /// <summary>
        /// Returns the index of the last point strictly before date_time. It returns -1 when there
        /// are no points, when date_time is at or before the first point, or when it is after the
        /// last. With points a, b, c, asking for b gives 0 and asking for c gives 1.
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
            int count = 0;
            foreach (DateTime date in scales)
            {
                if (date_time.CompareTo(date) <= 0)
                {
                    int index = (count - 1) > 0 ? (count - 1) : 0;
                    return index;
                }
                count++;
            }
            return scales.Count - 1;



        }
        /// <summary>
        /// An exact match returns the next point, clamped to the last one. A time not found returns
        /// the first point, and an empty list returns DateTime.MinValue.
        /// </summary>
        public DateTime get_next_trade_date(DateTime date_time)
        {
            if (scales.Count < 1)
            {
                return new DateTime(1, 1, 1);

            }
            int count = 0;
            foreach (DateTime date in scales)
            {
                if (date_time == date)
                {
                    int index = (count + 1) < (scales.Count - 1) ? (count + 1) : (scales.Count - 1);
                    return scales[index];
                }
                count++;
            }
            return scales[0];
        }
        /// <summary>
        /// Returns the first index whose point is at or after date_time when is_can_equal is set,
        /// otherwise strictly after it. It returns -1 when there are no points, date_time is before
        /// the first point, or nothing qualifies. With points 10:00 and 10:01, asking for 10:00
        /// gives 0 when equality is allowed and 1 otherwise.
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

            int count = 0;
            foreach (DateTime date in scales)
            {
                if (is_can_equal)
                {
                    if (date_time.CompareTo(date) > 0)
                    {
                        count++;
                        continue;
                    }
                    return count;
                }
                if (date_time.CompareTo(date) < 0)
                {
                    return count;
                }
                count++;
            }
            return -1;
        }

        /// <summary>
        /// Finds the first index on the same calendar day as date_time, ignoring the time; -1 when
        /// none.
        /// </summary>
        public int get_same_date_start(DateTime date_time)
        {
            if (scales.Count < 1)
            {
                return -1;
            }
            int count = 0;
            foreach (DateTime date in scales)
            {
                if (date_time.Year == date.Year &&
                    date_time.Month == date.Month &&
                    date_time.Day == date.Day)
                {
                    return count;
                }
                count++;
            }
            return -1;
        }

        /// <summary>
        /// Walks the whole list and keeps the last index on the same calendar day; -1 when none.
        /// </summary>
        public int get_same_date_end(DateTime date_time)
        {
            if (scales.Count < 1)
            {
                return -1;
            }

            int count = 0;
            int index = -1;
            foreach (DateTime date in scales)
            {
                if (date_time.Year == date.Year &&
                    date_time.Month == date.Month &&
                    date_time.Day == date.Day)
                {
                    index = count;
                }
                count++;
            }
            return index;
        }

        /// <summary>
        /// The binary search needs scales sorted by the date_compare comparer, and nothing found
        /// gives -1. The section family spreads points from 0 to 1, so with 5 points index 4 gives
        /// 1.0, and a single point gives 0. Other families divide by the count, giving 0.8 for the
        /// same point.
        /// </summary>
        public override double value_to_ratio(DateTime value, double nothing = -1)
        {
            int where = scales.BinarySearch(value, new Sdk.Misc.formulas.date_compare());
            if (where >= 0)
            {
                if (family == chart_family.section)
                {
                    if (scales.Count == 1)
                        return 0;
                    return where / (scales.Count - 1.0);
                }
                return ((double)where) / (double)scales.Count;
            }

            return -1;
        }

        /// <summary>
        /// Exact matches only; the binary search needs the points in ascending order. Anything else
        /// gives -1.
        /// </summary>
        public int value_to_index(DateTime value)
        {
            int where = scales.BinarySearch(value, new Sdk.Misc.formulas.date_compare());
            if (where >= 0)
            {
                return where;
            }

            return -1;

        }
        /// <summary>
        /// Exact matches return their index. Otherwise the first point at or after the value is
        /// located again by binary search. Its index is returned only when above 0, so a value
        /// before every point yields -1, as does a value after all of them.
        /// </summary>
        public int value_to_index1(DateTime value)
        {
            int where = scales.BinarySearch(value, new Sdk.Misc.formulas.date_compare());
            if (where >= 0)
            {
                return where;
            }
            var right = scales.Where(item => item.Ticks >= value.Ticks).ToList();
            if (right.Count > 0)
            {
                int right_where = scales.BinarySearch(right.First(), new Sdk.Misc.formulas.date_compare());
                if (right_where > 0)
                    return right_where;
            }

            return -1;

        }

        /// <summary>
        /// plot_to_dc tests IsMinute on this to label each new day instead of each month or year.
        /// </summary>
        public Period _period = Periods.day;

        public List<DateTime> get_list_times()
        {
            return scales;
        }
        /// <summary>
        /// Filled by the multi-day passes and read by mulity_on_label_convert. Keys are a day
        /// string, or a full timestamp on futures axes; each value maps a single point index to the
        /// date printed for it.
        /// </summary>
        public Dictionary<string, Dictionary<int, DateTime>> mulity_show_day_index = new Dictionary<string, Dictionary<int, DateTime>>();
    }
}
