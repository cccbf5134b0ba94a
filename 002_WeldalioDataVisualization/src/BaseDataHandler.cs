/*
 * Supplies the shared data-side logic behind a chart panel: converting between plot pixels and
 * axis values, reading numbers out of field dictionaries, finding value ranges and checking
 * trading-session times. The concrete subclass provides the Y and X axis handlers, and most
 * members here simply forward to them. The plot area is the shared state: assigning plotAreaData
 * passes it on to both axis handlers, and the pixel conversions read its top-left corner and
 * height. Session checks read a comma-separated session string from the time-zone market service
 * for the given security.
 */
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Interfaces.Interface.DataAccess;
using Weldalio.Core.Protocols;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
namespace Weldalio.DataVisualization
{
    public abstract class BaseDataHandler : IIndicatorOuterDataProvider
    {
        /// <summary>
        /// Backing field for plotAreaData; the pixel/value conversions below read it, so it must be
        /// assigned before they run.
        /// </summary>
        private IPlotArea _plotAreaData;
        public IPlotArea plotAreaData
        {
            get
            {
                return this._plotAreaData;
            }
            set
            {
                // Both abstract axis handlers must already be non-null here, because the setter
                // passes the same plot area on to each of them.
                this._plotAreaData = value;
                this.BaseYAxisHandler.PlotAreaData = value;
                this.BaseXAxisHandler.PlotAreaData = value;
            }
        }

        public List<QuoteField> AdditionFieldList { get; set; } = new List<QuoteField>();
        /// <summary>
        /// 记录采集字段
        /// </summary>
        public List<QuoteField> AdditionRealtimeFieldList { get; set; } = new List<QuoteField>();
        public static IDataAccessor DataAccessor => DataCenter.DataAccessor;
        public List<QuoteField> AdditionRealtimeFieldListNo207 { get; set; } = new List<QuoteField>();
        public List<QuoteField> AdditionRealtimeFieldListWith207 { get; set; } = new List<QuoteField>();

        /// <summary>
        /// 根据鼠标的位置取出Y显示的值
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public virtual List<string> GetYSliderValue(Point p)
        {
            // Converts a mouse Y pixel into display text for both Y axes, returning the left axis
            // value first and the right axis value second.
            Point topleft = this.plotAreaData.GetPlotArea().TopLeft;

            // The ratio is measured from the bottom, so the top edge gives 1 and the bottom edge
            // gives 0; e.g. top 10, height 200, p.Y 60 gives 1 - 50/200 = 0.75.
            double ratio = 1 - (p.Y - topleft.Y) / this.plotAreaData.PlotAreaHeight;
            string ystring = BaseYAxisHandler.GetYAxisDisplayValue(this.BaseYAxisHandler.GetYAxis().ConvertRatioToValue(ratio), this.BaseYAxisHandler.GetYValueUnit(AxisPosition.Left), this.BaseYAxisHandler.YLeftAxisType);
            string Yastring = BaseYAxisHandler.GetYAxisDisplayValue(this.BaseYAxisHandler.GetYaAxis().ConvertRatioToValue(ratio), this.BaseYAxisHandler.GetYValueUnit(AxisPosition.Right), this.BaseYAxisHandler.YRightAxisType);
            return new List<string>() { ystring, Yastring };
        }

        /// <summary>
        /// 取字典里的数
        /// </summary>
        /// <param name="dic"></param>
        /// <param name="field"></param>
        /// <returns></returns>
        public double GetValue(Dictionary<Field, FieldValue> dic, QuoteField field)
        {
            FieldValue fieldvalue;
            // A missing key and a value flagged IsBad both give NaN, so callers only need to test
            // for NaN.
            if (!dic.TryGetValue(field, out fieldvalue)) return double.NaN;
            if (!fieldvalue.IsBad) return fieldvalue.ValueAsDouble();
            return double.NaN;
        }
        /// <summary>
        /// 加上扁平化判断是否是FieldValue数据
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        public static bool TryGetDoubleValue(object obj, out double result)
        {
            result = double.NaN;
            // A FieldValue flagged IsBad is the only case that returns false. Any other object is
            // converted through ValueAsDouble and returns true even if the result is NaN, which is
            // why callers also test for NaN.
            if (obj is FieldValue fieldValue)
            {
                if (fieldValue.IsBad)
                    return false;
                result = fieldValue.ValueAsDouble();
            }
            else
            {
                result = obj.ValueAsDouble();
            }
            return true;
        }


        /// <summary>
        /// 尝试从字典里获取Field
        /// </summary>
        /// <param name="fieldValues"></param>
        /// <param name="listFields"></param>
        /// <returns>Tuple.Item1=Value,Item2=field</returns>
        protected static Tuple<double, Field> TryGetValueFromDictionary(Dictionary<Field, object> fieldValues, List<QuoteField> listFields)
        {
            // Returns the first field in listFields whose value converts to a number that is
            // neither NaN nor zero. When none qualifies, Item2 is null and Item1 holds whatever
            // the last attempted conversion left, or double.MinValue if no field was present.
            double p_price = double.MinValue;
            foreach (var quoteField in listFields)
            {
                if (fieldValues.TryGetValue(quoteField, out var pvalue_obj))
                {
                    if (TryGetDoubleValue(pvalue_obj, out p_price) && !double.IsNaN(p_price) && p_price != 0)
                    {
                        return new Tuple<double, Field>(p_price, quoteField);
                    }
                }
            }
            return new Tuple<double, Field>(p_price, null);
        }

        /// <summary>
        /// 设置时间轴--主要处理深圳、美国证券交易所的集合竞价规则
        /// </summary>
        /// <param name="tsc"></param>
        /// <param name="auctionTsc"></param>
        /// <param name="auctionCloseTsc"></param>
        /// <param name="TrendDiscreteXAxisData"></param>
        public virtual void SetTradeSessionCollectionWithAuction(TradeTimeSpanCollection tsc, TradeTimeSpan auctionTsc, TradeTimeSpan auctionCloseTsc, TrendDiscreteXAxisData TrendDiscreteXAxisData)
        {
            // The TrendDiscreteXAxisData argument is not passed on; only the three session
            // arguments reach the X axis handler.
            this.BaseXAxisHandler.SetTradeSessionCollectionWithAuction(tsc, auctionTsc, auctionCloseTsc);
        }


        /// <summary>
        /// 取值域范围
        /// </summary>
        /// <param name="res"></param>
        /// <returns></returns>
        internal double GetMinValueFromIndicatorResult(params double[][] res)
        {
            // An empty series, or one that is all NaN, pulls the minimum down to at most 0; e.g.
            // {[3,5],[]} gives 0. Calling with no arrays returns double.MaxValue.
            var min = double.MaxValue;
            foreach (var re in res)
            {
                if (re.Length == 0)
                {
                    min = Math.Min(min, 0);
                    continue;
                }
                var validValues = re.Where(it => !double.IsNaN(it)).ToList();
                if (validValues.Count == 0)
                {
                    min = Math.Min(min, 0);
                    continue;
                }
                var seriesMin = validValues.Min();
                if (seriesMin < min)
                    min = seriesMin;
            }

            return min;
        }

        /// <summary>
        /// 重设x 和 y 坐标，一般用于视图数据的重置
        /// </summary>
        public virtual void ReSet()
        {
            // Both axes are cleared so that the next data load rebuilds them from scratch.
            BaseXAxisHandler.ClearAxis();
            BaseYAxisHandler.ClearAxis();
        }
        /// <summary>
        /// 取值域范围
        /// </summary>
        /// <param name="res"></param>
        /// <returns></returns>
        internal double GetMaxValueFromIndicatorResult(params double[][] res)
        {
            // Mirrors the minimum search: an empty or all-NaN series pushes the maximum up to at
            // least 0, and calling with no arrays returns double.MinValue.
            var max = double.MinValue;
            foreach (var re in res)
            {
                if (re.Length == 0)
                {
                    max = Math.Max(max, 0);
                    continue;
                }
                var validValues = re.Where(it => !double.IsNaN(it)).ToList();
                if (validValues.Count == 0)
                {
                    max = Math.Max(max, 0);
                    continue;
                }
                var seriesMax = validValues.Max();
                if (seriesMax > max)
                    max = seriesMax;
            }
            return max;
        }

        /// <summary>
        /// 取得Y值（value）对应的Y轴坐标
        /// 若顺利转换，返回true；
        /// 若不能进行转换（Y值超出Y轴值域范围上下限，返回false)
        /// </summary>
        /// <param name="YValue"></param>
        /// <param name="mouseY"></param>
        /// <returns></returns>
        public bool GetMouseYbyYValue(double YValue, out double mouseY)
        {
            mouseY = 0;
            // Only the left Y axis decides the range; values outside it leave mouseY at 0 and
            // return false.
            NumericAxis ya = this.BaseYAxisHandler.GetYAxis();
            if (!ya.is_in_range(YValue))
            {
                return false;
            }
            double ratio = ya.ConvertValueToRatio(YValue, double.NaN, false);
            // This is the inverse of GetYSliderValue: a ratio of 0.75 with height 200 and top 10
            // gives 0.25*200+10 = 60.
            mouseY = (1 - ratio) * this.plotAreaData.PlotAreaHeight + this.plotAreaData.GetPlotArea().TopLeft.Y;
            return true;
        }

        /// <summary>
        /// 尝试将数据字典中某个字段的value转换成double
        /// </summary>
        /// <param name="dataFields"></param>
        /// <param name="field"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        internal bool TryGetFieldValueAsDouble(Dictionary<QuoteField, FieldValue> dataFields, QuoteField field, out double value)
        {
            value = double.NaN;
            if (!dataFields.ContainsKey(field))
            {
                return false;
            }
            // A missing key returns false with value still NaN; otherwise the result comes from
            // the FieldValue's own conversion.
            return dataFields[field].TryValueAsDouble(out value);
        }

        /// <summary>
        /// 判断是否涨跌
        /// </summary>
        /// <param name="summaryData"></param>
        /// <param name="preSummaryData"></param>
        /// <returns></returns>
        internal bool? IsRise(double summaryData, double preSummaryData)
        {
            // Returns null when either value is NaN or the two are equal, so "no change" is kept
            // apart from a fall.
            if (!double.IsNaN(summaryData) && !double.IsNaN(preSummaryData) && summaryData != preSummaryData)
            {
                return (summaryData > preSummaryData);
            }
            return null;
        }

        /// <summary>
        /// 当前时间早于集合竞价开始时间时，将开始时间设为集合竞价开始时间
        /// </summary>
        /// <param name="dateKey"></param>
        /// <param name="security"></param>
        /// <param name="StartTime"></param>
        /// <returns></returns>
        internal bool FilterTrendData(DateTime dateKey, Security security, ref DateTime StartTime)
        {
            // For securities without auction support, the start is simply the given time and false
            // is returned.
            if (!security.IsAuctionSupportedBySecurity())
            {
                StartTime = dateKey;
                return false;
            }
            string session = time_zone_market_info_service.instance.GetSession(security);
            if (string.IsNullOrEmpty(session))
            {
                return false;
            }
            string[] sessionDetials = session.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            // The session text must hold at least four comma-separated entries; the first is read
            // as the auction start in yyyyMMddHHmm.
            if (sessionDetials.Length >= 4)
            {
                string auctionStartText = sessionDetials[0];
                try
                {
                    //集合竞价开始时间
                    DateTime.TryParseExact(auctionStartText, "yyyyMMddHHmm", CultureInfo.CurrentCulture, DateTimeStyles.None, out DateTime auctionStart);
                    // Only times of day are compared, so the dates do not matter; e.g. dateKey
                    // 09:10 against an auction start of 09:15 moves StartTime to the auction start
                    // and returns true.
                    if (dateKey.TimeOfDay.Ticks < auctionStart.TimeOfDay.Ticks)
                    {
                        StartTime = auctionStart;
                        return true;
                    }
                }
                catch (Exception)
                {
                }
            }
            return false;
        }

        /// <summary>
        /// 是否在交易时间内
        /// </summary>
        /// <param name="security"></param>
        /// <param name="dateKey"></param>
        /// <returns></returns>
        internal bool IsInTradeTime(Security security, DateTime dateKey)
        {
            string session = time_zone_market_info_service.instance.GetSession(security);
            if (string.IsNullOrEmpty(session))
            {
                Logger.Warning("TrendDataHandler -> IsInTradeTime 时间轴为空", true);
                return false;
            }
            try
            {
                var arg = Helpers.GetTimeConvertArg(security, false, security);
                // Builds the concrete trading spans from the session string; a time counts as
                // inside when it falls within a span, with both ends included.
                var sessionArray = TradeTimeSpanCollectionHelper.GetTradeTime(security.Market, session, arg);
                if (sessionArray.Any(it => it.start <= dateKey && it.stop >= dateKey))
                {
                    return true;
                }
            }
            catch (Exception e)
            {
                // Any failure while building the spans is reported to the APM statistics center,
                // and the method then returns false.
                Sdk.Apm.StatisticApmCenter.Instance.GenerateWidgetApmInfo(new Sdk.Apm.WidgetStatisticInfo() { WidgetName = nameof(BaseDataHandler), Business = nameof(IsInTradeTime) }, e);

            }

            return false;
        }

        /// <summary>
        /// 取YValue的叠加刻度
        /// </summary>
        /// <param name="MouseY"></param>
        /// <returns></returns>
        public double GetYValueByMouseY(double MouseY)
        {
            return this.BaseYAxisHandler.GetYValueByMouseY(MouseY);
        }

        /// <summary>
        /// 取小数位
        /// </summary>
        /// <returns></returns>
        public string GetDigit()
        {
            return BaseYAxisHandler.GetDigit();
        }

        /// <summary>
        /// 取得Y轴左侧的坐标轴
        /// </summary>
        /// <returns></returns>
        public NumericAxis GetYAxis()
        {
            return BaseYAxisHandler.GetYAxis();
        }

        /// <summary>
        /// Subclasses supply both axis handlers; nearly every member of this class delegates to
        /// them.
        /// </summary>
        public abstract YAxisHandler BaseYAxisHandler { get; }
        public abstract XAxisHandler BaseXAxisHandler { get; }

        /// <summary>
        /// 获取主图指标信息
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        public abstract List<MainTitleArgs> GetTitleInfoDataSet(DateTime date);

        /// <summary>
        /// 获取偏移offest的点
        /// </summary>
        /// <param name="offest"></param>
        /// <param name="date"></param>
        /// <returns>返回的第一个point是相对控件的</returns>
        public abstract Tuple<Point, DateTime> GetMoveNextPoint(int offest, DateTime date);
    }
}
