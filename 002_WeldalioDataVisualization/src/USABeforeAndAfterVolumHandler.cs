/*
 * Builds a per-minute volume sub-chart from the trend data provider's cached reply. CalcPlotData
 * clears old state and calls CalcVolumeData, which first keeps only the last reply of each minute.
 * It then turns the running transaction_volume totals into per-minute differences twice: once for
 * the series and minute table that drive the Y range, title text and cursor moves, and once for
 * the coloured bars. InitVisualParameter hands the bar list to the plotter, and
 * GetTitleInfoDataSet reads the minute table to label the volume at a given time.
 */
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Interface;
using GalvoLin.Interface;
using Weldalio.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.DataVisualization
{
    public class USABeforeAndAfterVolumHandler : TrendIndicatorsBaseDataHandler
    {
        private readonly List<LineParameter> lineParameterList = new List<LineParameter>();         //存储trend数据信息。

        /// <summary>
        /// 副图成交量Y轴显示
        /// </summary>
        public override YAxisHandler BaseYAxisHandler { get; }= new DeputyChartNormalYAxisHandler();

        private readonly IStraightLineVisual volumePlotter = new StraightLineVisual();
        /// <summary>
        /// One point per kept minute, holding the volume divided by ShareCountPerUnit; its Highest
        /// sets the top of the Y range and GetMoveNextPoint walks it.
        /// </summary>
        private readonly PolyLineDataSet _volumeSeriesData = new PolyLineDataSet();

        /// <summary>
        /// Maps each kept minute to its volume in shares, not divided by ShareCountPerUnit; value1
        /// feeds the title text and the rise check.
        /// </summary>
        private SortedDictionary<DateTime, index_item_data> _sortedDic = new SortedDictionary<DateTime, index_item_data>();

        /// <summary>
        /// GetTitleInfoDataSet returns this same list every time, updating volumeTitleArgs in place
        /// rather than building new objects.
        /// </summary>
        private readonly List<MainTitleArgs> titleArgsList = new List<MainTitleArgs>();
        private readonly MainTitleArgs nameTitleArgs = new MainTitleArgs("成交量",BrushKeys.Gray8, null, ChartHelpers.DefaultThickness);
        private readonly MainTitleArgs volumeTitleArgs = new MainTitleArgs("成交量：", BrushKeys.Yellow6, null, ChartHelpers.DefaultParamThickness);

        public USABeforeAndAfterVolumHandler(ITrendInnerDataProvider trendDataHandler) : base(trendDataHandler)
        {
            titleArgsList.Add(nameTitleArgs);
            titleArgsList.Add(volumeTitleArgs);

            TrendVolumeYAxisHandler ySandVolumeYAxisHandler=new TrendVolumeYAxisHandler();

            this.SetYAxisHandler(ySandVolumeYAxisHandler);
        }

        public override void ClearData()
        {
            volumePlotter.ListLineParameter.Clear();
        }

        public override void CalcPlotData(Security calSecurity, bool isPush = false)
        {
            if (_trendDataHandler == null)
            {
                return;
            }
            var trendData = _trendDataHandler.GetTrendDataCacheDic();
            if (trendData == null || trendData.data_ex == null || trendData.data_ex.Count <= 0)
            {
                return;
            }

            // Clearing happens only after the checks, so a missing provider or empty data_ex
            // leaves the previous table, bars and series in place.
            _sortedDic.Clear();

            lineParameterList.Clear();
            _volumeSeriesData.Points.Clear();
            CalcVolumeData(trendData, calSecurity);
            BaseYAxisHandler.SetYSingleRange(0, _volumeSeriesData.Highest);
            BaseYAxisHandler.SetDigit("F0");
        }

        /// <summary>
        /// Keeps the last item of each minute and removes its whole seconds. For example, 9:30:10,
        /// 9:30:50 and 9:31:05 give 9:30:50 stamped 9:30:00 and 9:31:05 stamped 9:31:00.
        /// </summary>
        private List<TrendReplyDataItem> DataClean(List<TrendReplyDataItem> source)
        {
            if (source == null)
            {
                return new List<TrendReplyDataItem>();
            }

            List<TrendReplyDataItem> result = new List<TrendReplyDataItem>();
            int length = source.Count;
            if (length <= 1)
            {
                // A single item comes back as is, with its seconds not removed.
                return source;
            }

            DateTime nextDateTime;
            for (var i = 0; i < length - 1; i++)
            {
                var currentDateTime = source[i].date_time.AddSeconds(-source[i].date_time.Second);
                nextDateTime = source[i + 1].date_time.AddSeconds(-source[i + 1].date_time.Second);
                if (currentDateTime != nextDateTime)
                {
                    result.Add(source[i]);
                    // The items are reference objects, because a field set through a list indexer
                    // compiles only for those, so this also rewrites date_time on the source
                    // items.
                    result[result.Count - 1].date_time = result[result.Count - 1].date_time.AddSeconds(-result[result.Count - 1].date_time.Second);
                }
            }

            // The loop stops before the last item, which is always the last reply of its minute,
            // so it is kept here.
            result.Add(source[length - 1]);
            result[result.Count - 1].date_time = result[result.Count - 1].date_time.AddSeconds(-result[result.Count - 1].date_time.Second);
            return result;
        }

        /// <summary>
        /// transaction_volume is a running total, so each minute's volume is its total minus the
        /// previous total. The baseline starts at the data_ex total, or at 0 when that is NaN.
        /// </summary>
        private void CalcVolumeData(TrendReplyData trendReplyData, Security sec)
        {
            var trendReplyDatasList = DataClean(trendReplyData.data);

            trendReplyData.data_ex.TryGetValue(QuoteFields.transaction_volume, out var lastBalanceFieldTemp);
            double startBalance = double.IsNaN(lastBalanceFieldTemp.ValueAsDouble()) ? 0 : lastBalanceFieldTemp.ValueAsDouble();
            double lastBalanceField = startBalance;
            double volumeMax = double.MinValue;
            double volumeMin = double.MaxValue;

            if (trendReplyDatasList == null)
            {
                return;
            }
            foreach (var item in trendReplyDatasList)
            {
                if (!item.field_values.ContainsKey(QuoteFields.transaction_volume))
                {
                    continue;
                }

                double value = (item.field_values[QuoteFields.transaction_volume].ValueAsDouble());
                // With a baseline of 1000 and totals 1500 and 1800, the volumes are 500 and 300. A
                // later total of 200 gives -1600, so the negative branch uses 200 itself, treating
                // it as a restarted count.
                double volume = value - lastBalanceField;

                // A total of double.MinValue is skipped here and in the second pass, so such
                // minutes get no point, table entry or bar.
                if (value != double.MinValue)
                {
                    if (volume < 0)
                    {
                        lastBalanceField = 0;
                        volume = value;
                    }
                    lastBalanceField = value;
                    // When the previous total was NaN, the difference is NaN, so the current total
                    // is used as the volume.
                    if (!double.IsNaN(value) && double.IsNaN(volume))
                    {
                        volume = lastBalanceField;
                    }

                    if (volumeMax < volume)
                    {
                        volumeMax = volume;
                    }
                    if (volumeMin > volume)
                    {
                        volumeMin = volume;
                    }

                    _volumeSeriesData.Points.Add(new PolyLinePoint(volume / sec.Market.Info.ShareCountPerUnit, item.date_time));

                    // value2 is set only when the minute first enters the table, while value1 is
                    // overwritten with the latest volume.
                    _sortedDic.TryGetValue(item.date_time, out var tempData);
                    if (tempData == null)
                    {
                        tempData = new index_item_data
                        {
                            value2 = volume
                        };
                        _sortedDic.Add(item.date_time, tempData);
                    }

                    tempData.value1 = volume;
                }
            }

            BaseYAxisHandler.SetYaSingleRange(0, _volumeSeriesData.Highest);

            // Starting from the first item's own price makes the first bar compare equal, so it is
            // drawn white.
            var lastPrice = 0d;
            if (trendReplyDatasList.Count > 0 && trendReplyDatasList[0].field_values.ContainsKey(QuoteFields.latest))
            {
                lastPrice = trendReplyDatasList[0].field_values[QuoteFields.latest].ValueAsDouble();
            }

            // The baseline is reset so that this pass yields the same volumes as the first one.
            lastBalanceField = startBalance;

            foreach (var item in trendReplyDatasList)
            {
                if (!item.field_values.ContainsKey(QuoteFields.transaction_volume))
                {
                    continue;
                }
                var totalVolume = item.field_values[QuoteFields.transaction_volume].ValueAsDouble();
                if (totalVolume == double.MinValue)
                {
                    continue;
                }
                // An item without a latest price counts as price 0, so the bars on either side of
                // it are coloured against 0.
                var price = item.field_values.ContainsKey(QuoteFields.latest) ? item.field_values[QuoteFields.latest].ValueAsDouble() : 0;
                var volume = totalVolume - lastBalanceField;
                if (volume < 0)
                {
                    volume = totalVolume;
                }

                lastBalanceField = totalVolume;
                if (!double.IsNaN(totalVolume) && double.IsNaN(volume))
                {
                    volume = lastBalanceField;
                }

                // A bar is white when the price is unchanged within 0.000001 or either price is
                // NaN. It uses RisePen above the previous minute's price and CandleFallPen below
                // it.
                Pen pen = ChartHelpers.DataWhitePen;
                if (!double.IsNaN(price) && !double.IsNaN(lastPrice))
                {
                    if (Math.Abs(price - lastPrice) < 0.000001)
                    {
                        pen = ChartHelpers.DataWhitePen;
                    }
                    else
                    {
                        if (price > lastPrice)
                        {
                            pen = ChartHelpers.RisePen;
                        }
                        else
                        {
                            pen = ChartHelpers.CandleFallPen;
                        }
                    }
                }
                // This is updated even when the price is NaN, so the bar after a NaN price is also
                // white.
                lastPrice = price;
                // The bar runs from 0 to the volume in units at this minute, using the two points
                // GetLinePoint returns.
                var point = GetLinePoint(item.date_time, 0, volume / sec.Market.Info.ShareCountPerUnit);
                lineParameterList.Add(new LineParameter(pen, point[0], point[1], false));
            }
        }

        public override void InitVisual(IGetContainer chart)
        {
            chart.AdjustVisuals(volumePlotter);
        }

        public override void InitVisualParameter()
        {
            volumePlotter.ListLineParameter = lineParameterList;
            
        }

        //获取某一天的数据
        public override List<MainTitleArgs> GetTitleInfoDataSet(DateTime dateTime)
        {
            // DateTime.MinValue stands for no cursor time and selects the latest minute in the
            // table.
            if (dateTime == DateTime.MinValue && _sortedDic.Count > 0)
            {
                dateTime = _sortedDic.LastOrDefault().Key;
            }

            index_item_data tempData = null;
            if (_sortedDic.ContainsKey(dateTime))
            {
                tempData = _sortedDic[dateTime];
            }
            else
            {
                // A time with no table entry yields an empty list, so no title is shown.
                return new List<MainTitleArgs>();
            }

            // The previous minute comes from the X axis, so gaps in the axis decide which entry is
            // compared.
            var preCloseTime = BaseXAxisHandler.GetXAxis().GetPerNextDate(dateTime, -1);
            _sortedDic.TryGetValue(preCloseTime, out var preTime);
            string price = "--";
           
            if (tempData != null)
            {
                
                // NaN and the double extremes are written back into the table as 0, so later
                // comparisons see 0 as well.
                tempData.value1 = double.IsNaN(tempData.value1) || tempData.value1 == double.MaxValue || tempData.value1 == double.MinValue ? 0 : tempData.value1;
                price = (tempData.value1 / _trendDataHandler.security.Market.Info.ShareCountPerUnit).ToString("F0");
            }


            bool? isRise = null;
            // isRise stays null when there is no previous entry or the two volumes are equal. The
            // comparison uses raw share counts, which gives the same order as the divided values
            // shown.
            if (preTime != null && tempData.value1 != preTime.value1)
            {
                isRise = tempData.value1 > preTime.value1;
            }

            volumeTitleArgs.TitleMsg = "成交量：" + price;
            volumeTitleArgs.IsRise = isRise;
            return titleArgsList;
        }

        public override Tuple<Point, DateTime> GetMoveNextPoint(int offest, DateTime date)
        {
            // Cursor movement steps over the kept-minute points of the volume series.
            return GetMoveNextPointSeriesData(_volumeSeriesData, offest, date);
        }
    }
}
