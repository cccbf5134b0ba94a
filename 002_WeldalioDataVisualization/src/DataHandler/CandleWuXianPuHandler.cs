/*
 * Draws five parallel price bands over daily candles: a least-squares line fitted to closing
 * prices against their position, shifted by -1.96, -1, 0, 1 and 1.96 residual standard deviations.
 * RequestOtherData fetches 853 candles and sets HasRequested. InitVisualParameter then refits on
 * the last 853 cached candles, fills the five point sets through InitData and builds one polyline
 * parameter per shown line. kdj_dic, keyed by candle date, is the store read by both InitData and
 * the title builder. On periods other than DAY, InitVisualParameter draws nothing and the title
 * shows only a notice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Interface;
using Weldalio.Util;
using System.Windows;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.UI;
using System.Windows.Input;
using GalvoLin.Interface;

namespace Weldalio.DataVisualization.DataHandler
{
    public class CandleWuXianPuHandler : CandleIndicatorsBaseDataHandler
    {
        /// <summary>
        /// Set only after RequestOtherData's fetch finishes, and reset by ClearData;
        /// InitVisualParameter does nothing while it is false.
        /// </summary>
        private bool HasRequested = false;
        /// <summary>
        /// Slot i holds the points of band i and is drawn by visualList[i] with the pen and
        /// visibility of line-info entry i.
        /// </summary>
        private List<PolyLineDataSet> dataList = new List<PolyLineDataSet>();

        /// <summary>
        /// Band values per candle date, value1 (highest, +1.96 std) down to value5 (lowest, -1.96
        /// std). CalcLineData overwrites entries by date and never removes them, so dates from an
        /// earlier run stay until ClearData.
        /// </summary>
        private Dictionary<DateTime, index_item_data> kdj_dic = new Dictionary<DateTime, index_item_data>();

        /// <summary>
        /// Reused by every GetTitleInfoDataSet call, so a list returned earlier changes on the next
        /// call.
        /// </summary>
        private readonly List<MainTitleArgs> titleArgsList = new List<MainTitleArgs>();

        public CandleWuXianPuHandler(ICandleInnerDataProvider candleDataHandler)
            : base(candleDataHandler)
        {
            // The count 5 is fixed here and repeated in ClearData and InitVisual; each index pairs
            // a dataset, a visual and a line-info entry.
            for (int i = 0; i < 5; i++)
            {
                dataList.Add(new PolyLineDataSet());
                visualList.Add(new PolyLineVisual());
            }
        }

        public override void CalcPlotData(Security calSecurity, bool isPush = false)
        {
            foreach (var data in dataList)
            {
                // This is the only place the points are emptied; InitData only appends, so without
                // this step points would pile up across redraws.
                data.Points.Clear();
            }
        }

        private void CalcLineData(Dictionary<DateTime, Dictionary<Field, FieldValue>> candleCache)
        {
            var close_list = new List<double>();
            for (int i = 0; i < candleCache.Count - 1; i++)//只计算到前一天
            {
                // Close prices are taken in the dictionary's enumeration order, and the same order
                // later maps band values back to dates, so position i here is regression x = i.
                double close_price = candleCache.ElementAt(i).Value[QuoteFields.close].ValueAsDouble();
                close_list.Add(close_price);
            }

            var linearRegression = new LinearRegression();
            // Fits close = k * position + b; Item1 is the slope k and Item2 the intercept b.
            var pair = linearRegression.calSlopeAndIntercept(close_list, candleCache.Keys.ToList());

            var diff = linearRegression.calDiff(close_list, pair.Item1, pair.Item2);
            var std = linearRegression.calStd(diff);
            // Each band has close_list.Count + 1 values, one per cache entry, so the last candle,
            // which was left out of the fit, gets an extrapolated value. With 853 entries, 852
            // closes are fitted and position 852 is projected.
            var optimisticLine = linearRegression.calLineData(
                close_list.Count + 1
                , pair.Item1
                , pair.Item2
                ,
                1.96, //超乐观点
                std
            );

            var optimisticPoint = linearRegression.calLineData(
                close_list.Count + 1
                , pair.Item1
                , pair.Item2
                , 1, //乐观点
                std
            );
            var valuePoint = linearRegression.calLineData(
                close_list.Count + 1
                , pair.Item1
                , pair.Item2
                , 0, //价值线
                std
            );
            var pessimisticPoint = linearRegression.calLineData(
                close_list.Count + 1
                , pair.Item1
                , pair.Item2
                , -1, //悲观点
                std
            );

            var pessimisticLine = linearRegression.calLineData(
                close_list.Count + 1
                , pair.Item1
                , pair.Item2
                ,
                -1.96, //超悲观点
                std
            );

            // index walks the cache in the same order used to build close_list, so band value i
            // belongs to the date at position i.
            var index = 0;
            foreach (var d in candleCache)
            {
                var index_item = new index_item_data()
                {
                    value1 = optimisticLine[index],
                    value2 = optimisticPoint[index],
                    value3 = valuePoint[index],
                    value4 = pessimisticPoint[index],
                    value5 = pessimisticLine[index],
                };
                kdj_dic[d.Key] = index_item;
                index++;
            }
        }

        //*核心 注意请求量
        private async Task InitPreData()
        {
            // With no candles on screen there is nothing to anchor to, and the method returns
            // without requesting anything.
            var candleDataInfo = ((ICandleOuterDataProvider)_candleDataHandler).GetCandleSeriesData();
            if (candleDataInfo == null || candleDataInfo.points == null || candleDataInfo.points.Count == 0)
            {
                return;
            }
            // Loads 853 candles by count; the result maps date to quote fields and feeds the same
            // calculation as the on-screen path.
            var data = await ((ICandleOuterDataProvider)_candleDataHandler).GetCandleAmountData(853);
            CalcLineData(data);
        }

        private void InitData()
        {
            // Values outside the current y-axis range are skipped, so a band may have gaps or no
            // points at all when the axis is zoomed.
            var yAxis = ((IBaseOuterDataProvider)_candleDataHandler).GetYAxis();
            foreach (var pair in kdj_dic)
            {
                var dt = pair.Key;
                if (yAxis.is_in_range(kdj_dic[dt].value1))
                    dataList[0].Points.Add(new PolyLinePoint(kdj_dic[dt].value1, dt));
                if (yAxis.is_in_range(kdj_dic[dt].value2))
                    dataList[1].Points.Add(new PolyLinePoint(kdj_dic[dt].value2, dt));
                if (yAxis.is_in_range(kdj_dic[dt].value3))
                    dataList[2].Points.Add(new PolyLinePoint(kdj_dic[dt].value3, dt));
                if (yAxis.is_in_range(kdj_dic[dt].value4))
                    dataList[3].Points.Add(new PolyLinePoint(kdj_dic[dt].value4, dt));
                if (yAxis.is_in_range(kdj_dic[dt].value5))
                    dataList[4].Points.Add(new PolyLinePoint(kdj_dic[dt].value5, dt));
            }
        }

        public override void ClearData()
        {
            // Only the drawing parameters are cleared here; the point sets are emptied in
            // CalcPlotData.
            for (int i = 0; i < 5; i++)
            {
                (visualList[i] as PolyLineVisual).listParameter.Clear();
            }
            kdj_dic.Clear();
            // Forces a new RequestOtherData before InitVisualParameter draws again.
            HasRequested = false;
        }

        public override List<MainTitleArgs> GetTitleInfoDataSet(DateTime dateTime)
        {
            titleArgsList.Clear();
            // For any period other than DAY, only the name and a notice are returned, with no
            // values.
            if (((ICandleOuterDataProvider)_candleDataHandler).KlinePeriod.Key != "DAY")
            {
                titleArgsList.Add(new MainTitleArgs("神奇五线谱:", BrushKeys.DataRise, null, ChartHelpers.DefaultThickness));
                titleArgsList.Add(new MainTitleArgs("该指标只在日线周期下有效。", BrushKeys.DataRise, null, ChartHelpers.DefaultThickness));
                return titleArgsList;
            }
            var txtTitle1 = new MainTitleArgs("神奇五线谱", BrushKeys.Gray8, null, ChartHelpers.DefaultThickness);
            titleArgsList.Add(txtTitle1);
            index_item_data indexItemData = null;
            // A date without band values, such as one outside the last fitted window, returns just
            // the gray title.
            if (kdj_dic.ContainsKey(dateTime))
            {
                indexItemData = kdj_dic[dateTime];
            }
            else
            {
                return titleArgsList;
            }
            // lastData stays null when the previous axis date has no band values; isUp is then
            // null, and it is also null when the value is unchanged.
            var lastDT = BaseXAxisHandler.GetXAxis().GetPerNextDate(dateTime, -1);
            kdj_dic.TryGetValue(lastDT, out var lastData);

            // Entry i controls visibility and colour for value(i+1); for example, infolist[0]
            // governs value1, the +1.96 band.
            var infolist = Singleton<IndicatorParamterManager>.GetInstance().GetLineInfoList(IndicatorKeys.CandleWuXianPu, ((ICandleOuterDataProvider)_candleDataHandler).KlinePeriod);

            bool? isUp;
            if (infolist[0].IsShow)
            {
                if (lastData != null && indexItemData.value1 != lastData.value1)
                {
                    if (indexItemData.value1 > lastData.value1)
                    {
                        isUp = true;
                    }
                    else
                    {
                        isUp = false;
                    }
                }
                else
                {
                    isUp = null;
                }
                var txtTitle2 = new MainTitleArgs("乐观点:" + indexItemData.value1.ToString("F2"), infolist[0].ColorIndex, isUp, ChartHelpers.DefaultParamThickness);
                titleArgsList.Add(txtTitle2);
            }

            if (infolist[1].IsShow)
            {
                if (lastData != null && indexItemData.value2 != lastData.value2)
                {
                    isUp = indexItemData.value2 > lastData.value2;
                }
                else
                {
                    isUp = null;
                }
                var txtTitle3 = new MainTitleArgs("相对乐观点:" + indexItemData.value2.ToString("F2"), infolist[1].ColorIndex, isUp, ChartHelpers.DefaultParamThickness);
                titleArgsList.Add(txtTitle3);
            }

            if (infolist[2].IsShow)
            {
                if (lastData != null && indexItemData.value3 != lastData.value3)
                {
                    isUp = indexItemData.value3 > lastData.value3;
                }
                else
                {
                    isUp = null;
                }
                var txtTitle4 = new MainTitleArgs("价值线:" + indexItemData.value3.ToString("F2"), infolist[2].ColorIndex, isUp, ChartHelpers.DefaultParamThickness);
                titleArgsList.Add(txtTitle4);
            }

            if (infolist[3].IsShow)
            {
                if (lastData != null && indexItemData.value4 != lastData.value4)
                {
                    isUp = indexItemData.value4 > lastData.value4;
                }
                else
                {
                    isUp = null;
                }
                var txtTitle5 = new MainTitleArgs("相对悲观点:" + indexItemData.value4.ToString("F2"), infolist[3].ColorIndex, isUp, ChartHelpers.DefaultParamThickness);
                titleArgsList.Add(txtTitle5);
            }

            if (infolist[4].IsShow)
            {
                if (lastData != null && indexItemData.value5 != lastData.value5)
                {
                    isUp = indexItemData.value5 > lastData.value5;
                }
                else
                {
                    isUp = null;
                }
                var txtTitle6 = new MainTitleArgs("悲观点:" + indexItemData.value5.ToString("F2"), infolist[4].ColorIndex, isUp, ChartHelpers.DefaultParamThickness);
                titleArgsList.Add(txtTitle6);
            }
            return titleArgsList;
        }

        public override void InitVisual(IGetContainer chart)
        {
            for (int i = 0; i < 5; i++)
            {
                CanvasLayered.SetZIndex(visualList[i].AsDrawingVisual(), TrendCandleZIndexValue.AveragePrice);
                chart.AdjustVisuals(visualList[i], VisualType.MainVisual, CurdType.Add);
            }
        }

        /// <summary>
        /// Reads the period of the candle provider on each access, so switching to a non-DAY period
        /// stops drawing without clearing data.
        /// </summary>
        public override bool IsNeedRequestOtherData { get => ((ICandleOuterDataProvider)_candleDataHandler).KlinePeriod.Key == "DAY"; set => base.IsNeedRequestOtherData = value; }

        public override async Task RequestOtherData()
        {
            await InitPreData();
            // Set even when InitPreData returned early for lack of candles.
            HasRequested = true;
        }

        public override void InitVisualParameter()
        {
            if (!HasRequested || !IsNeedRequestOtherData)
                return;
            var all_data = ((ICandleOuterDataProvider)_candleDataHandler).GetAllCandleCacheData();
            // Keeps the newest 853 entries; with 1000 cached it skips 147, and with fewer than 853
            // the negative count makes Skip keep them all.
            var data = all_data.Skip(all_data.Count - 853).ToDictionary(it => it.Key, it => it.Value);
            CalcLineData(data);
            InitData();
            for (int index = 0; index < visualList.Count; index++)
            {
                (visualList[index] as IPolyLineVisual).listParameter.Clear();
                // A hidden line returns before adding, so its visual keeps an empty parameter list
                // and draws nothing.
                GreatePolyLineParameter(index, (visualList[index] as IPolyLineVisual).listParameter);
            }
        }

        private void GreatePolyLineParameter(int Index, List<PolylineParameter> polylineParameters, bool isasyncResult = false)
        {
            var polylineParameter = new PolylineParameter() { isCandle = true };
            var infolist = Singleton<IndicatorParamterManager>.GetInstance().GetLineInfoList(IndicatorKeys.CandleWuXianPu, ((ICandleOuterDataProvider)_candleDataHandler).KlinePeriod);
            if (!infolist[Index].IsShow)
                return;
            polylineParameter.series_pen = infolist[Index].pen;
            polylineParameter.plot_area = plotAreaData.GetPlotArea();
            polylineParameter.series_data = dataList[Index];
            polylineParameter.stickInterval = ((ICandleOuterDataProvider)_candleDataHandler).GetCandleSeriesData().stickInterval;
            polylineParameter.stickWidth = ((ICandleOuterDataProvider)_candleDataHandler).GetCandleSeriesData().stickWidth;
            polylineParameter.leftDefaultMargin = ((ICandleOuterDataProvider)_candleDataHandler).GetCandleSeriesData().leftDefaultMargin;
            polylineParameter.axis_x = _candleDataHandler.GetXAxis();
            polylineParameter.axis_y = ((IBaseOuterDataProvider)_candleDataHandler).GetYAxis();
            polylineParameters.Add(polylineParameter);
            // Plots straight away only when asked; InitVisualParameter uses the default false and
            // leaves plotting to its caller.
            if (isasyncResult)
                visualList[Index].DoPlot();
        }

        public class LinearRegression
        {
            public Tuple<double, double> calSlopeAndIntercept(List<double> close_list, List<DateTime> date_list)
            {
                double X = 0;
                double Y = 0;
                double X2 = 0;
                double XY = 0;

                var close_list_len = close_list.Count;
                var index = Enumerable.Range(0, close_list_len).ToArray();
                for (var i = 0; i < index.Length; i++)
                {
                    X += index[i];
                    Y += close_list[i];
                    XY += index[i] * close_list[i];
                    X2 += index[i] * index[i];
                }

                //k计算
                var k = (X * Y / index.Length - XY) / (X * X / index.Length - X2);
                //b计算
                var b = (Y - k * X) / index.Length;
                //返回结果
                return Tuple.Create(k, b);
            }

            public double[] calDiff(List<double> close_list, double k, double b)
            {
                var result = new double[close_list.Count];
                var y_predict = new double[close_list.Count];
                for (var i = 0; i < close_list.Count; i = i + 1)
                {
                    // Uses the same x = i positions as the fit, so the residuals line up with
                    // close_list.
                    y_predict[i] = k * i + b;
                    result[i] = close_list[i] - y_predict[i];
                }
                return result;
            }

            public double calStd(double[] diff)
            {
                var mean = diff.Sum() / diff.Length;
                double std = 0;
                for (var i = 0; i < diff.Length; i++)
                {
                    std = std + (diff[i] - mean) * (diff[i] - mean);
                }


                // Sample deviation dividing by n - 1; residuals 1 and -1 give sqrt(2 / 1) ≈ 1.414.
                // A single residual yields 0 / 0, which is NaN.
                return Math.Sqrt(std / (diff.Length - 1));
            }

            public List<double> calLineData(int length, double k, double b, double index, double std)
            {
                var data = new List<double>();
                var range = Enumerable.Range(0, length).ToArray();
                foreach (var i in range)
                {
                    // The index parameter is the multiple of std added to the fitted line; with k
                    // = 2, b = 1, std = 0.5 and index 1.96, position 3 gives 7 + 0.98 = 7.98.
                    data.Add(k * i + b + index * std);
                }

                return data;
            }
        }
    }



}
