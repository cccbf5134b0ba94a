/*
 * Computes a per-bar 0–100 score from price and large-order volume fields, turns it into buy
 * markers, and draws both in a chart pane. The pane is redrawn when the chart becomes visible:
 * `ReDrawingHuntingPack` raises `DoOtherRequestorEvent` with the needed fields, and its callback
 * runs `ReDraw`. `ReDraw` first rebuilds `kdj_dic` from the quote dictionary through
 * `ReCalculateDicData` and `gotRiskFactorData`. `gotRiskFactorData` drives a fresh
 * `FundBarginHuntingAlgorithm` bar by bar, in time order, because its smoothing state carries from
 * one bar to the next. `GetSeriesData` then copies the visible slice of `kdj_dic` into a polyline
 * and a marker series and sets the axis ranges, and the title and summary methods read the same
 * dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Misc;
using Weldalio.Core;

namespace Weldalio.Widgets
{
    /// <summary>
    /// Holds smoothing state between calls, so one instance must be fed every bar once and in
    /// chronological order. Each call to `GetFXXS` advances three RSI-style averages and three wave
    /// averages by one step.
    /// </summary>
    public class FundBarginHuntingAlgorithm
    {
        /// <summary>
        /// Three (gain, absolute move) pairs, one per smoothing length, at slots 2*index and
        /// 2*index+1 for index 0..2. Both values of each pair start at 0.
        /// </summary>
        public List<double> pre_rsi_list = new List<double> { 0, 0, 0, 0, 0, 0 };

        /// <summary>
        /// Only the even slots 0, 2 and 4 are used, one per smoothing length. Each starts at 100,
        /// so the first wave averages are pulled toward 100: with n=3, m=1 and a first wave value
        /// of 50, the result is (50+2*100)/3 = 83.33.
        /// </summary>
        public List<double> pre_wave_list = new List<double> { 100, 100, 100, 100, 100, 100 };

        private double getSMAForMAX(double close, double refclose)
        {
            return Math.Max(close - refclose, 0);
        }

        /// <summary>
        /// Rounds to two decimals by formatting and re-parsing with the current culture, e.g.
        /// 12.3456 becomes 12.35.
        /// </summary>
        private double filterDoubleType(double dble)
        {
            return double.Parse(dble.ToString("0.00"));
        }

        private double getSMAForABS(double close, double lc)
        {
            return Math.Abs(close - lc);
        }

        private double getSMApart(double part1, double part2)
        {
            return 100 * (part1 / part2);
        }

        /// <summary>
        /// Last result of `getCD1`, stored and returned. Callers use the returned value.
        /// </summary>
        bool CD1 = false;

        /// <summary>
        /// Condition 1 holds when the score is below 20, the bar closed above its open and the
        /// large-order net ratio is positive. Prices and the ratio are rounded to two decimals
        /// before comparing. A NaN score or ratio makes the condition false.
        /// </summary>
        public bool getCD1(double fxxs, double close, double open, double r)
        {
            close = filterDoubleType(close);
            open = filterDoubleType(open);
            r = filterDoubleType(r);
            if (fxxs < 20 && close > open && r > 0)
            {
                CD1 = true;
            }
            else
            {
                CD1 = false;
            }
            return CD1;
        }

        bool CD2 = false;
        /// <summary>
        /// Condition 2 uses the same score and ratio tests as condition 1, but compares this bar's
        /// low with the previous bar's low.
        /// </summary>
        public bool getCD2(double fxxs, double low, double prelow, double r)
        {
            low = filterDoubleType(low);
            prelow = filterDoubleType(prelow);
            r = filterDoubleType(r);
            if (fxxs < 20 && low > prelow && r > 0)
            {
                CD2 = true;
            }
            else
            {
                CD2 = false;
            }
            return CD2;
        }

        bool CD3 = false;
        /// <summary>
        /// Condition 3 holds when the previous score was below 20 and the score has risen since.
        /// The score is not rounded here. When either score is NaN, both comparisons fail and the
        /// condition is false.
        /// </summary>
        public bool getCD3(double fxxs, double prefxxs)
        {
           
            if (prefxxs < 20 && fxxs > prefxxs)
            {
                CD3 = true;
            }
            else
            {
                CD3 = false;
            }
            return CD3;
        }

        /// <summary>
        /// A raw buy is any of the three conditions. `gotRiskFactorData` filters these raw buys
        /// further before they are stored.
        /// </summary>
        public bool getSignalBuy(bool CD1, bool CD2, bool CD3)
        {
            if (CD1 || CD2 || CD3)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Finds the first occurrence of `low` in the list and returns the minimum of up to 8
        /// entries just before it, not including itself. At position 0 the value itself is
        /// returned, and 0 is returned when the value is absent. Duplicate values always resolve to
        /// their first position.
        /// </summary>
        private double LLV(double low, List<double> list_low)
        {
            double v = 0;
            if (list_low.Contains(low))
            {
                int index = list_low.IndexOf(low);
                if (index >= 8)
                {
                    v = list_low.GetRange(index - 8, 8).Min();
                }
                else
                {
                    v = list_low.Take(index).DefaultIfEmpty(low).Min();
                }
            }
            return v;
        }

        /// <summary>
        /// Mirror of `LLV` using the maximum. At position 0 it returns `high`, and it returns 0
        /// when `high` is not in the list.
        /// </summary>
        public double HHV(double high, List<double> list_high)
        {

            double v = 0;
            if (list_high.Contains(high))
            {
                int index = list_high.IndexOf(high);
                if (index >= 8)
                {
                    v = list_high.GetRange(index - 8, 8).Max();
                }
                else
                {
                    v = list_high.Take(index).DefaultIfEmpty(high).Max();
                }
            }
            return v;
        }

        /// <summary>
        /// One step of a weighted moving average: (m*x + (n-m)*previous)/n, clamped to 0..100. For
        /// example, with n=3, m=1, x=60 and previous=0 the result is 20. Infinite inputs clamp to 0
        /// or 100.
        /// </summary>
        private double getSMA(double x, double n, double m, double refclose)
        {
            double d = (m * x + (n - m) * refclose) / n;
            if (d < 0) d = 0;
            if (d > 100) d = 100;
            return d;
        }

        /// <summary>
        /// RSI-style ratio of smoothed gain to smoothed absolute move, times 100. A NaN price gives
        /// NaN and leaves the state pair for this index as it was.
        /// </summary>
        public double GetRSI(int n, int m, double refclose, double close, int index)
        {
            if (double.IsNaN(refclose) || double.IsNaN(close)) return double.NaN;
            double hm = getSMAForMAX(close, refclose);
            double z = getSMAForABS(close, refclose);


            // Gain and absolute move are smoothed with identical weights from the same start of 0,
            // and gain never exceeds the move. So the smoothed gain stays at or below the smoothed
            // move, and the ratio stays within 0..100. An index above 2 is outside the six-slot
            // list.
            pre_rsi_list[index * 2] = getSMA(hm, n, m, pre_rsi_list[index * 2]);
            pre_rsi_list[index * 2 + 1] = getSMA(z, n, m, pre_rsi_list[index * 2 + 1]);

            // Trace: on the first call with n=3, m=1 and a rise of 0.5, both values become 0.1667,
            // giving 100. A fall of 0.5 afterwards leaves gain at 0.111 and the move at 0.278,
            // giving 40. A zero move average yields 0 instead of dividing.
            double hmz = pre_rsi_list[index * 2 + 1] != 0 ? (pre_rsi_list[index * 2] / pre_rsi_list[index * 2 + 1] * 100) : 0;

            return hmz;
        }

        public double getWavePart1(double close, double llv)
        {
            return (close - llv) * 100;
        }

        public double getWavePart2(double hhv, double llv)
        {
            return hhv - llv;
        }

        /// <summary>
        /// Places the close inside the high–low range as a percentage, then smooths it. The
        /// parameter `index` picks the state slot, and the parameter `hhv` must differ from `llv`
        /// for a finite ratio.
        /// </summary>
        public double GetWave(int n, int m, double close, double hhv, double llv, int index)
        {
            // If the high equals the low and the close equals the low, this is 0/0 and becomes
            // NaN, which the next line turns into 0. A close above a flat range gives infinity,
            // which `getSMA` clamps to 100. Example: close 12, low 10, high 14 gives 50.
            double waveResult = (getWavePart1(close, llv)) / getWavePart2(hhv, llv);
            if (waveResult.Equals(double.NaN)) waveResult = 0;
            if (pre_wave_list[index * 2].Equals(double.NaN)) pre_wave_list[index * 2] = 0;
            pre_wave_list[index * 2] = getSMA(waveResult, n, m, pre_wave_list[index * 2]);
            return pre_wave_list[index * 2];
        }

        /// <summary>
        /// Net large-order buying as a percentage of the divisor. When every volume field is
        /// missing and stored as 0, and the divisor is also 0, the result is NaN, so `getCD1` and
        /// `getCD2` fail.
        /// </summary>
        public double GetDDJL(double ZDMR, double ZDMC, double BDMR, double BDMC, double SHGZG)
        {
            return (ZDMR + BDMR - (ZDMC + BDMC)) / SHGZG * 100;
        }

        /// <summary>
        /// Blends the smoothed ratio over lengths 3, 5 and 8 (state slots 0, 1 and 2) with weights
        /// 0.5, 0.31 and 0.19. The weights sum to 1, so the result stays within 0..100.
        /// </summary>
        public double GetXDQR(double close, double refclose)
        {
            double p1 = GetRSI(3, 1, refclose, close, 0);
            double p2 = GetRSI(5, 1, refclose, close, 1);
            double p3 = GetRSI(8, 1, refclose, close, 2);
            return (0.5 * p1) + (0.31 * p2) + (0.19 * p3);
        }

        /// <summary>
        /// Blends the same three lengths and weights over the wave values, using wave slots 0, 2
        /// and 4.
        /// </summary>
        public double GetDXBD(double close, double hhv, double llv)
        {
            double p1 = GetWave(3, 1, close, hhv, llv, 0);
            double p2 = GetWave(5, 1, close, hhv, llv, 1);
            double p3 = GetWave(8, 1, close, hhv, llv, 2);
            return (0.5 * p1) + (0.31 * p2) + (0.19 * p3);
        }

        /// <summary>
        /// The final score is an equal mix of the two blends. Every call advances all six averages,
        /// so calling it twice for one bar would shift every later score.
        /// </summary>
        public double GetFXXS(double close, double refclose, double hhv, double llv)
        {
            return 0.5 * GetXDQR(close, refclose) + 0.5 * GetDXBD(close, hhv, llv);
        }
    }

    /// <summary>
    /// Chart pane that shows the score as a line with 20 and 80 guide lines, plus a marker series
    /// for filtered buys. It stores per-bar results in `kdj_dic`, keyed by bar time.
    /// </summary>
    public class CandleFundBarginHuntingPack : CandleBasePack, IDoOtherRequestor
    {
        private bool isShow = false;

        /// <summary>
        /// Registers the four series on the canvas and in `list_series` in a fixed order.
        /// `list_series[0]` is the score line, and the title and summary code read its show flag
        /// and pen.
        /// </summary>
        public CandleFundBarginHuntingPack(ChartWidget chart_navi, bool is_main_series_in_group = false, int group_manager_id = -1)
           : base(chart_navi)
        {
            parent_chart_navi = chart_navi;
            parent_canvas.add_series(fundBarginHunting_series, true);
            parent_canvas.add_series(z_series, false);
            parent_canvas.add_series(dotline_80, false);
            parent_canvas.add_series(dotline_20, false);
            fundBarginHunting_series.name = "FundBarginHunting";
            z_series.name = "z_series";
            list_series.Add(fundBarginHunting_series);
            list_series.Add(dotline_80);
            list_series.Add(dotline_20);
            list_series.Add(z_series);
            fundBarginHunting_series.series_pen = Weldalio.UI.Theme.SpecifiedResourceAs<Pen>(ChartModule.ChartSharedResources, "Pen.Exclaimation");

            dotline_80.PenBrush = QuickBrushes.DataFall;
            dotline_20.PenBrush = QuickBrushes.DataRise;
            z_series.series_pen = QuickPens.DataRise;

            parent_canvas.grid_lines.family = chart_family.Family_ZiJinChaoDi;
            parent_canvas.axis_x.family = chart_family.Family_ZiJinChaoDi;
            fundBarginHunting_series.family = chart_family.Family_ZiJinChaoDi;
            z_series.family = chart_family.Family_ZiJinChaoDi;
            dotline_80.family = chart_family.Family_ZiJinChaoDi;
            dotline_20.family = chart_family.Family_ZiJinChaoDi;

            m_group_manager_id = group_manager_id;
            _is_main_serise_in_group = is_main_series_in_group;

            // Resizing a visible canvas re-runs the base-class update for the current security.
            parent_canvas.SizeChanged += (s, e) =>
            {
                if (parent_canvas.IsVisible)
                    UpdateSeriseFromMainSeries(Security, true);
            };

            // On each visibility change, every `CandlePack` in the same group grid is told to
            // rebuild its request fields, both when this pane appears and when it disappears. Only
            // on appearing is the data re-requested and redrawn. `IsShow` mirrors the visibility.
            chart_navi.IsVisibleChanged += (s, e) =>
            {
                if (chart_navi.IsVisible)
                {
                    IsShow = true;
                    // `as ChartWidget` yields null for a child that is not a `ChartWidget`, and
                    // reading `series_pack` on it then throws.
                    foreach (var o in Helpers.get_nearest_parent_with_type<ChartGroupWidget>(parent_chart_navi).chart_grid.Children)
                    {
                        var candle_pack = (o as ChartWidget).series_pack as CandlePack;
                        if (candle_pack != null)
                            candle_pack.get_request_fields();
                    }
                    ReDrawingHuntingPack();
                }
                else
                {
                    IsShow = false;
                    foreach (var o in Helpers.get_nearest_parent_with_type<ChartGroupWidget>(parent_chart_navi).chart_grid.Children)
                    {
                        var candle_pack = (o as ChartWidget).series_pack as CandlePack;
                        if (candle_pack != null)
                            candle_pack.get_request_fields();
                    }
                }

            };
        }

        /// <summary>
        /// For each `CandlePack` chart in the group, raises the request event with
        /// `request_fields`. The callback passed along redraws this pane from the returned time
        /// list and quote dictionary, so one redraw can follow per such chart.
        /// </summary>
        public void ReDrawingHuntingPack()
        {
            foreach (var o in Helpers.get_nearest_parent_with_type<ChartGroupWidget>(parent_chart_navi).chart_grid.Children)
            {
                if ((o as ChartWidget).series_pack is CandlePack)
                    DoOtherRequestorEvent?.Invoke(request_fields, (list, dic, date) =>
                    {
                        ReDraw(list, dic, date);
                    });
            }
        }

        /// <summary>
        /// Order matters: the cache is cleared, per-bar values are recomputed, and only then are
        /// the visible series built from them. The parameter `date` is passed by ref but is a local
        /// copy, so the caller never sees the updated value.
        /// </summary>
        public void ReDraw(List<DateTime> list, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> dic, DateTime date)
        {
            kdj_dic.Clear();
            ReCalculateDicData(list, dic);
            GetSeriesData(list, ref date);


        }



        /// <summary>
        /// One bar's result: the score (NaN on the first bar), the bar's position in the computed
        /// lists, and the filtered buy flag.
        /// </summary>
        public class FundBarginHunting_Item_Data
        {
            public double obv_value;
            public int index_value;
            public bool isBuy_value;
        }
        /// <summary>
        /// Large-order buy and sell fields and the outstanding shares that GetDDJL divides by are
        /// requested here.
        /// </summary>
        private readonly List<Field> request_fields = new List<Field> { QuoteFields.ZDMR, QuoteFields.ZDMC, QuoteFields.BDMR, QuoteFields.BDMC, QuoteFields.DQLTG };
        /// <summary>
        /// Returns null. This pane's fields go out through `DoOtherRequestorEvent` with
        /// `request_fields` instead.
        /// </summary>
        public override List<QuoteField> get_need_request_data_ids()
        {
            return null;
        }

        /// <summary>
        /// Score line and its data. The data object is replaced on every `GetSeriesData` call.
        /// </summary>
        polyline_series fundBarginHunting_series = new polyline_series();
        polyline_series_data fundBarginHunting_series_data = new polyline_series_data();
        /// <summary>
        /// Buy-marker series and its data. Each point carries the flag, the time and the position
        /// inside the visible window.
        /// </summary>
        zjcd_series z_series = new zjcd_series();
        zjcd_series_data z_series_data = new zjcd_series_data();
        public override string pack_name
        {
            get { return "资金抄底"; }
        }

        public override string display_name
        {
            get { return "资金抄底"; }
        }

        /// <summary>
        /// Set by the constructor's visibility handler.
        /// </summary>
        public bool IsShow
        {
            get { return isShow; }
            set { isShow = value; }
        }

        public override void ClearReDraw()
        {
            fundBarginHunting_series.series_data = null;
            base.ClearReDraw();
        }

        public override void ClearDataCache()
        {
            kdj_dic.Clear();
        }

        /// <summary>
        /// Per-bar cache that the drawing, title and summary code read. It is cleared before each
        /// recalculation and by `ClearDataCache`.
        /// </summary>
        SortedDictionary<DateTime, FundBarginHunting_Item_Data> kdj_dic =
            new SortedDictionary<DateTime, FundBarginHunting_Item_Data>();

        dotted_line_series dotline_80 = new dotted_line_series();
        dotted_line_series dotline_20 = new dotted_line_series();

        /// <summary>
        /// Allowed range 1..300 for each of the two parameters checked by `is_param_correct`. The
        /// list instance itself is returned to callers.
        /// </summary>
        List<KeyValuePair<int, int>> list_min_max = new List<KeyValuePair<int, int>>
        {
            new KeyValuePair<int, int>(1, 300),
            new KeyValuePair<int, int>(1, 300),

        };

        private double filterDoubleType(double dble)
        {
            return double.Parse(dble.ToString("0.00"));
        }

        /// <summary>
        /// Collects parallel price and volume lists, runs the scoring, then fills `kdj_dic`. Any
        /// exception is caught and ignored, so `kdj_dic` keeps whatever it held at that point.
        /// </summary>
        public override void ReCalculateDicData(List<DateTime> sorted_time, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> dic)
        {
            try
            {
                var close = new List<double>();
                var high = new List<double>();
                var low = new List<double>();
                var open = new List<double>();
                var zdmr = new List<double>();
                var bdmr = new List<double>();
                var zdmc = new List<double>();
                var bdmc = new List<double>();
                var outstanding_shares = new List<double>();

                // Times with no entry in the quote dictionary are skipped. A missing close, open,
                // high or low key throws and ends the whole recalculation through the catch.
                for (int i = 0; i < sorted_time.Count; i++)
                {
                    var ttmp = sorted_time[i];
                    if (dic.ContainsKey(ttmp))
                    {
                        double tmp = dic[ttmp][QuoteFields.close].ValueAs<double>();
                        close.Add(tmp);

                        double tmp2 = dic[ttmp][QuoteFields.open].ValueAs<double>();
                        open.Add(tmp2);

                        double tmp3 = dic[ttmp][QuoteFields.high].ValueAs<double>();
                        high.Add(tmp3);

                        double tmp4 = dic[ttmp][QuoteFields.low].ValueAs<double>();
                        low.Add(tmp4);

                        // Each volume field falls back to 0 when absent, which keeps all nine
                        // lists the same length. Present values are rounded to two decimals.
                        FieldValue zdmrValue;
                        if (dic[ttmp].TryGetValue(QuoteFields.ZDMR, out zdmrValue))
                        {
                            double value = zdmrValue.ValueAs<double>();
                            value = filterDoubleType(value);
                            zdmr.Add(value);
                        }
                        else
                        {
                            zdmr.Add(0);
                        }
                        FieldValue bdmrValue;
                        if (dic[ttmp].TryGetValue(QuoteFields.BDMR, out bdmrValue))
                        {
                            double value = bdmrValue.ValueAs<double>();
                            value = filterDoubleType(value);
                            bdmr.Add(value);
                        }
                        else
                        {
                            bdmr.Add(0);
                        }
                        FieldValue zdmcValue;
                        if (dic[ttmp].TryGetValue(QuoteFields.ZDMC, out zdmcValue))
                        {

                            double value = zdmcValue.ValueAs<double>();
                            value = filterDoubleType(value);
                            zdmc.Add(value);
                        }
                        else
                        {
                            zdmc.Add(0);
                        }
                        FieldValue bdmcValue;
                        if (dic[ttmp].TryGetValue(QuoteFields.BDMC, out bdmcValue))
                        {
                            double value = bdmcValue.ValueAs<double>();
                            value = filterDoubleType(value);
                            bdmc.Add(value);
                        }
                        else
                        {
                            bdmc.Add(0);
                        }
                        FieldValue outstanding_sharesValue;
                        if (dic[ttmp].TryGetValue(QuoteFields.DQLTG, out outstanding_sharesValue))
                        {
                            double value = outstanding_sharesValue.ValueAs<double>();
                            value = filterDoubleType(value);
                            outstanding_shares.Add(value);
                        }
                        else
                        {
                            outstanding_shares.Add(0);
                        }
                    }
                }

                {
                    // Output lists that `gotRiskFactorData` fills, with one entry per collected
                    // bar.
                    var obvData = new List<double>();
                    var indexs = new List<int>();
                    var isBuys = new List<bool>();

                    gotRiskFactorData(close, open, high, low, zdmr, bdmr, zdmc, bdmc, outstanding_shares,
                        obvData, indexs, isBuys);

                    kdj_dic.Clear();
                    // The i-th result is paired with `sorted_time[i]`. The keys line up with the
                    // bars when every time had a dictionary entry.
                    for (int i = 0; i < close.Count; i++)
                    {
                        var t = sorted_time[i];
                        var item = new FundBarginHunting_Item_Data
                        {
                            obv_value = obvData[i],
                            index_value=indexs[i],
                            isBuy_value=isBuys[i],
                        };
                        kdj_dic[t] = item;
                    }
                }


            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Only the guide-line levels are set here: 80 for the upper line and 20 for the lower.
        /// </summary>
        public override void UpdateSeriseFromMainSeriesStep2(List<DateTime> sorted_time, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> dic)
        {
            dotline_80.y_value = 80;
            dotline_20.y_value = 20;

        }

        /// <summary>
        /// Fills `obvData`, `indexs` and `isBuys` with one entry per bar. It computes the score for
        /// every bar in order, evaluates the three buy conditions, then keeps only buys that start
        /// a new run.
        /// </summary>
        private void gotRiskFactorData(List<double> close, List<double> open,
            List<double> high, List<double> low,
            List<double> zdmr, List<double> bdmr,
            List<double> zdmc, List<double> bdmc,
            List<double> outstanding_shares,
            List<double> obvData, List<int> indexs, List<bool> isBuys)
        {
            var count = close.Count;
            List<double> refclose = new List<double>();
            // A new algorithm object for each recalculation, so the smoothing always restarts from
            // the initial state lists.
            FundBarginHuntingAlgorithm fbha = new FundBarginHuntingAlgorithm();
            // The first bar uses its own close as the previous close, so its gain and move are 0.
            for (int i = 0; i < count; i++)
            {
                if (i - 1 < 0)
                {
                    refclose.Add(close[0]);
                }
                else
                {
                    refclose.Add(close[i - 1]);
                }
            }

            // 8-bar highest-high and lowest-low arrays, aligned with the price lists by position.
            double[] HHVArray = new double[close.Count];
            formulas.HHV(high.ToArray(), 8, HHVArray);
            double[] LLVArray = new double[close.Count];
            formulas.LLV(low.ToArray(), 8, LLVArray);

            List<bool> buyBoList = new List<bool>();

            double obvPre = double.NaN;
            double lowPre = double.NaN;
            for (int i = 0; i < close.Count; i++)
            {
                // The score is computed for the first bar too, so its smoothing state advances,
                // but the stored value is NaN. With a NaN score the first bar cannot meet any
                // condition, and the second bar fails condition 3 because its previous score is
                // NaN.
                double obv = fbha.GetFXXS(close[i], refclose[i], HHVArray[i], LLVArray[i]);
                if (i - 1 < 0) obv = double.NaN;
                obvData.Add(obv);
                if (i - 1 < 0)
                {
                    obvPre = obvData[0];
                }else
                {
                    obvPre = obvData[i - 1];
                }
                if (i-1 < 0)
                {
                    lowPre = low[0];
                }
                else
                {
                    lowPre = low[i - 1];
                }
                // Rounding is applied only to the copy used for the conditions. `obvData` keeps
                // the unrounded score for drawing.
                obv = filterDoubleType(obv);
                // The parameter order is (buy, sell, buy, sell, divisor), matching `GetDDJL`'s
                // signature, so the two buy fields are summed against the two sell fields.
                double r = fbha.GetDDJL(zdmr[i], zdmc[i], bdmr[i], bdmc[i], outstanding_shares[i]);
                bool CD1 = fbha.getCD1(obv, close[i],open[i], r);
                bool CD2 = fbha.getCD2(obv, low[i], lowPre, r);
                bool CD3 = fbha.getCD3(obv, obvPre);
                bool buy = fbha.getSignalBuy(CD1, CD2, CD3);
                buyBoList.Add(buy);
            }
            // Declared outside the loop, so bars 0 to 3 are always false.
            bool isBuyBo = false;
            for (int i = 0; i < count; i++)
            {
                if(i>3)
                {
                    // From bar 4 on, a flag is set only when the current raw buy is the only true
                    // value in the last three bars. Example: raw values false, false, true give a
                    // flag, while true, false, true give none.
                    var trueList = buyBoList.GetRange(i-2,3).ToList().Where(it=>it.Equals(true)).ToList();
                    if (trueList.Count.Equals(1) && buyBoList[i].Equals(true))
                    {
                        isBuyBo = true;
                    }
                    else
                    {
                        isBuyBo = false;
                    }
                }
                indexs.Add(i);
                isBuys.Add(isBuyBo);
            }
        }

        /// <summary>
        /// Builds the line and marker data for the visible window of `visible_count()` bars
        /// starting at `m_plot_start_index`, sets the axes, and returns the time of the last
        /// plotted bar. It returns 1/1/1 if no bar was plotted.
        /// </summary>
        public override DateTime GetSeriesData(List<DateTime> sorted_time, ref DateTime last_time_before)
        {
            var fxxs_max_value = double.MinValue;
            var fxxs_min_value = double.MaxValue;

            var ca = candle_instance.get_instance().get_candle_info(m_group_manager_id);

            fundBarginHunting_series_data = new polyline_series_data
            {
                stick_interval = ca.interval_width,
                stick_width = ca.point_width
            };
            z_series_data = new zjcd_series_data
            {
                stick_interval = ca.interval_width,
                stick_width = ca.point_width
            };
            var last_time = new DateTime(1, 1, 1);
            var fxxs_with_valid = false;
            var count = visible_count();
            var xxx = 0;
            // The variable `xxx` counts positions inside the window, including bars missing from
            // `kdj_dic`, so markers keep their on-screen slot.
            for (int i = ca.m_plot_start_index; i < ca.m_plot_start_index + count; i++)
            {
                if (i > sorted_time.Count - 1)
                    break;
                DateTime dt = sorted_time[i];
                // Ends as the time before the last bar visited, or the first time when the window
                // starts at 0.
                last_time_before = sorted_time[i - 1 >= 0 ? i - 1 : 0];
                if (kdj_dic.ContainsKey(dt))
                {
                    last_time = dt;
                    var it = kdj_dic[dt];
                    z_series_data.points.Add(new zjcd_point(it.isBuy_value, dt, xxx));
                    fundBarginHunting_series_data.points.Add(new polyline_point(it.obv_value, dt));
                    if (!double.IsNaN(it.obv_value))
                    {
                        fxxs_max_value = Math.Max(fxxs_max_value, it.obv_value);
                        fxxs_min_value = Math.Min(fxxs_min_value, it.obv_value);
                        // This can only happen at the first valid value, since afterwards max
                        // stays at least 100 and min at most 0. The range is therefore widened to
                        // at least 0..100. A first value of 30 becomes 0..100, and later values in
                        // 0..100 leave it there.
                        if (fxxs_max_value == fxxs_min_value)
                        {
                            fxxs_max_value = 100;
                            fxxs_min_value = 0;
                        }
                        fxxs_with_valid = true;
                    }
                }
                xxx++;
            }

            fundBarginHunting_series_data.stick_interval = ca.interval_width;
            fundBarginHunting_series_data.stick_width = ca.point_width;
            parent_canvas.axis_x.stick_interval = ca.interval_width;
            parent_canvas.axis_x.stick_width = ca.point_width;
            var y_ratio_count = get_y_ratios();
            parent_canvas.axis_y.base_value = 0;
            parent_canvas.axis_ya.base_value = 0;
            parent_canvas.axes.x_ratios = Misc.average_layout(8);
            parent_canvas.axes.y_ratios = Misc.average_layout(y_ratio_count);
            parent_canvas.grid_lines.y_ratios = Misc.average_layout(y_ratio_count);
            parent_canvas.grid_lines.x_ratios = Misc.average_layout(1);
            
            parent_canvas.grid_lines.stick_interval = ca.interval_width;
            parent_canvas.grid_lines.stick_width = ca.point_width;
            // When the window holds only NaN or no bars, the y axes keep their previous ranges.
            if (fxxs_with_valid)
            {
                parent_canvas.axis_y.set_single_range(fxxs_min_value, fxxs_max_value);
                parent_canvas.axis_ya.set_single_range(fxxs_min_value, fxxs_max_value);
            }

            // Re-reads the pen from `list_series[0]`, which is this same series object.
            fundBarginHunting_series.series_pen = list_series[0].series_pen;
            parent_canvas.axis_x.clear();


            fundBarginHunting_series.series_data = fundBarginHunting_series_data;
            z_series.series_data = z_series_data;

            // The guide lines get no data. They rely on the `y_value` set in
            // `UpdateSeriseFromMainSeriesStep2`.
            dotline_80.series_data = null;
            dotline_20.series_data = null;

            return last_time;
        }

        public override List<DateTime> GetListDateTime()
        {
            return kdj_dic.Keys.ToList();
        }

        public override void move_to_first_point(bool is_first)
        {
            move_to_first_point(is_first, fundBarginHunting_series);
        }

        /// <summary>
        /// Writes the title bar only when both the selected time and the time before it are in
        /// `kdj_dic`. Otherwise the title bar is left untouched.
        /// </summary>
        public override void UpdateTitleData(DateTime select_before_date, DateTime select_time)
        {

            var cwidget = Helpers.get_nearest_parent_with_type<ChartGroupWidget>(parent_chart_navi);

            if (kdj_dic.Any())
            {
                DateTime selected = select_time;

                FundBarginHunting_Item_Data v = null;
                var obv = 0.0;
                if (kdj_dic.TryGetValue(selected, out v))
                {
                    if (kdj_dic.TryGetValue(select_before_date, out v))
                    {
                        obv = kdj_dic[selected].obv_value;
                        var obvBefore = kdj_dic[select_before_date].obv_value;
                        // Red when the score rose from the previous bar, green when it fell. It
                        // stays black when the scores are equal or either is NaN, since NaN
                        // comparisons are false.
                        SeriesMark mark = SeriesMark.black;
                        if (obv > obvBefore)
                        {
                            mark = SeriesMark.red;
                        }
                        else if (obv < obvBefore)
                        {
                            mark = SeriesMark.green;
                        }
                        string jhText = "机会区:20.00 ";
                        string fxText = "风险区:80.00";
                        List<summary_value> m = new List<summary_value>();

                        m.Add(new summary_value("资金抄底", "Brush.SecurityName", SeriesMark.black, "", "", true));
                        if (list_series[0].is_show)
                        {
                            m.Add(new summary_value(jhText, "Brush.Rise", SeriesMark.black, "", "", false));
                            m.Add(new summary_value(fxText, "Brush.Fall", SeriesMark.black, "", "", false));
                            // A NaN score, such as on the first bar, is shown as 0.00. The last
                            // colour argument is the line pen's brush text.
                            m.Add(new summary_value("风险系数:" + (double.IsNaN(obv) ? "0.00" : obv.ToString("F2")), "", mark, fundBarginHunting_series.series_pen.Brush.ToString(), "", false));
                        }
                        cwidget.FillTitleBarContent(m, GetType());
                    }
                }
                
            }

        }

        /// <summary>
        /// Same comparison and colouring as the title bar, returned as key/value pairs for a
        /// position lookup.
        /// </summary>
        public override List<KeyValuePair<string, summary_value>> summary_from_position(DateTime date_time, DateTime before_time)
        {
            if (kdj_dic.ContainsKey(date_time) && kdj_dic.ContainsKey(before_time))
            {
                var datas = new List<KeyValuePair<string, summary_value>>();
                if (list_series[0].is_show)
                {
                    var obv = kdj_dic[date_time].obv_value;
                    var obvBefore = kdj_dic[before_time].obv_value;
                    SeriesMark mark = SeriesMark.black;
                    if (obv > obvBefore)
                    {
                        mark = SeriesMark.red;
                    }
                    else if (obv < obvBefore)
                    {
                        mark = SeriesMark.green;
                    }
                    string jhText = "机会区:20.00 ";
                    string fxText = "风险区:80.00";
                    datas.Add(new KeyValuePair<string, summary_value>("资金抄底", new summary_value("", "Brush.SecurityName", SeriesMark.black, "", "", true)));
                    if (list_series[0].is_show)
                    {
                        datas.Add(new KeyValuePair<string, summary_value>("", new summary_value(jhText, "Brush.Rise", SeriesMark.black, "", "", false)));
                        datas.Add(new KeyValuePair<string, summary_value>("", new summary_value(fxText, "Brush.Fall", SeriesMark.black, "", "", false)));
                        datas.Add(new KeyValuePair<string, summary_value>("风险系数:", new summary_value(
                            double.IsNaN(kdj_dic[date_time].obv_value) ? "0.00" : kdj_dic[date_time].obv_value.ToString("F2"),
                                "boll.mid", mark, fundBarginHunting_series.series_pen.Brush.ToString(), "", true)));

                    }
                    return datas;
                }
            }


            // Reached when either time is missing from `kdj_dic` or the score line is hidden.
            return new List<KeyValuePair<string, summary_value>>();
        }

        /// <summary>
        /// Two defaults that fall inside the 1..300 ranges of `list_min_max`.
        /// </summary>
        public override List<int> get_default_param()
        {
            return new List<int>
           { 
               14,6
           };

        }

        public override List<int> get_default_show()
        {
            return new List<int>
           { 
               1,1,1,1
           };
        }

        public override List<string> get_default_color()
        {
            return new List<string>
           {
               "7","10","5","9"
           };
        }

        public event DoOtherRequestorHandler DoOtherRequestorEvent;


        public override List<KeyValuePair<int, int>> get_list_min_max()
        {
            return list_min_max;
        }

        public override List<string> get_left_param_name()
        {
            return new List<string> 
           { 
               "计算周期","计算周期"
           };
        }

        /// <summary>
        /// Accepts exactly two values, each within its 1..300 range. Any other count returns false.
        /// </summary>
        public override bool is_param_correct(List<int> load_list_param)
        {
            if (load_list_param.Count == 2)
            {
                if (load_list_param[0] >= list_min_max[0].Key &&
                    load_list_param[0] <= list_min_max[0].Value)
                {
                    if (load_list_param[1] >= list_min_max[1].Key &&
                        load_list_param[1] <= list_min_max[1].Value)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Redraws straight from received data, following the same path as the callback in
        /// `ReDrawingHuntingPack`.
        /// </summary>
        void OnDataReceived(List<DateTime> list, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> dic, DateTime date)//收到数据
        {
            ReDraw(list, dic, date);
           
        }
    }
}
