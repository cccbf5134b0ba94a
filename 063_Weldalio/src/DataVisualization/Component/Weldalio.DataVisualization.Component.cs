/*
 * Draws indicator levels computed from candle data (moving averages, or Bollinger bands plus two
 * moving averages) as labelled horizontal lines across each day shown on an intraday trend chart.
 * Host events reach OnNotifyCustomizedEvent, which clears, requests or redraws as the event
 * demands. Requests go through RequestCandleData into FieldValueCacheDic. The Calc methods turn
 * that cache into per-day values in _dcTargetLineData. DrawKLineTarget then maps those values to
 * line and text visuals. SetTrendTitle picks the indicator into OverIndicator and reports a title
 * to the host, so it must run before any drawing can pass IsDrawKLine.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Interface;
using GalvoLin.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.Misc;
using Weldalio.Util;
using CommonHelpers = Weldalio.Sdk.CommonHelpers;

namespace Weldalio.DataVisualization.Component
{
    public class OverIndicatorManage : IChartFunction, ITrendOverIndicatorFunction
    {
        // IChartFunction's default members (read and write through DataProvider); net48 has no default interface members.
        ITrendOuterDataProvider IChartFunction.trendDataCollection { get => DataProvider.trendDataCollection; set => DataProvider.trendDataCollection = value; }
        /// <summary>
        /// Like the trend collection above, candle and tick collections are stored on the shared
        /// DataProvider, not on this component.
        /// </summary>
        ICandleOuterDataProvider IChartFunction.candleDataCollection { get => DataProvider.candleDataCollection; set => DataProvider.candleDataCollection = value; }
        ITickOuterDataProvider IChartFunction.tickDataCollection { get => DataProvider.tickDataCollection; set => DataProvider.tickDataCollection = value; }

        #region 参数，常量
        /// <summary>
        /// Every entry has a matching branch in OnNotifyCustomizedEvent; an event missing from this
        /// list never reaches that handler's logic.
        /// </summary>
        public List<EventType> NeededEvents { get; set; } = new List<EventType>() {
            EventType.RightStatusChanged,
            EventType.SecurityChanged,
            EventType.TrandMouseXValue,
            EventType.ExchangeQuotesRecalculated,
            EventType.ChartFuctionSwitchStateChanged,
            EventType.AssetAllocationState,
            EventType.UpdateCustomizeData,
            EventType.ImportantCustomizeKlineMessage,
            EventType.TradingDateChanged,
            //叠加指标的彰显位置，叠加的数据清空及叠加技术指标文字的绘制，都走到SetTrendTitle的逻辑
            //但直接主动调用SetTrendTitle不一定是对的，需要通过事件来调用
            EventType.ChartStyleTheme };

        #endregion
        #region 自注册接口
        /// <summary>
        /// In this class only SetTrendTitle raises it, passing the event type it was given so the
        /// host can tell which path produced the title.
        /// </summary>
        public event ChartNotifyHostEventHandler NotifyHostEvent;
        public IGetContainer Containers { get; set; }
        public ComponentType componentType => ComponentType.OverIndicatorComponent;

        public IOuterDataProvider DataProvider { get; set; }

        public bool IsNeedReverseNotify { get; set; } = true;

        /// <summary>
        /// Supplies the OverIndicatorChecked and OverIndicatorVisible flags that InitVisual,
        /// SetTrendTitle and IsDrawKLine consult on each call.
        /// </summary>
        public ITrendOverIndicator trendKLineHandler { get; set; }
        #endregion
        #region 数据缓存
        /// <summary>
        /// Set to true by InitVisual and never set back to false here; SecurityChanged uses it to
        /// choose between a full InitVisual and only re-raising the title.
        /// </summary>
        bool _isInit;
        /// <summary>
        /// Sent with every candle request; replaced from RightManager when RightStatusChanged
        /// arrives.
        /// </summary>
        public RightArgs RightOpt { get; set; } = new RightArgs { Status = RightStatus.NotRight };

        //存储会用到的时间范围内的字段
        public SortedDictionary<DateTime, Dictionary<Field, FieldValue>> FieldValueCacheDic { get; set; } =
            new SortedDictionary<DateTime, Dictionary<Field, FieldValue>>();
        /// <summary>
        /// Days shown on the trend axis, rebuilt by each Calc method before it reads the cache;
        /// GetPartialCacheData uses its first entry as the anchor.
        /// </summary>
        public List<DateTime> listDateTime = new List<DateTime>();
        #endregion

        #region 绘图设置

        //文字绘制
        IFormattedTextVisual textVisual = new FormattedTextVisual();
        /// <summary>
        /// After InitVisual this same object is textVisual.DataParameter, so DrawKLineText adding
        /// points here and DrawKLineTarget clearing textVisual.DataParameter act on one collection.
        /// </summary>
        FormattedTextDataSet textDataSet = new FormattedTextDataSet();

        /// <summary>
        /// Starts as BadSecurity and changes only in the SecurityChanged branch, so B-share checks
        /// see BadSecurity's market until a valid security arrives.
        /// </summary>
        private Security _security = Security.BadSecurity;
        public Period KLinePeriod { get; set; } = Periods.day;

        #endregion
        #region 绘图
        /// <summary>
        /// Registers both visuals with the container, attaches the text data set, and raises the
        /// title once when the overlay is checked and the security is not a B share.
        /// </summary>
        public void InitVisual()
        {
            _isInit = true;
            FieldValueCacheDic.Clear();

            // Both visuals share the target-line layer, so labels and lines stack at the same
            // depth relative to the rest of the chart.
            CanvasLayered.SetZIndex(((IPaintDrawingVisual)textVisual).AsDrawingVisual(), TrendCandleZIndexValue.TargetLineLayerIndex);
            CanvasLayered.SetZIndex(kLineTargetVisual.AsDrawingVisual(), TrendCandleZIndexValue.TargetLineLayerIndex);
            Containers.AdjustVisuals(textVisual, VisualType.AuxiiaryTextVisual, CurdType.Add);
            Containers.AdjustVisuals(kLineTargetVisual, VisualType.KLineTargetVisual, CurdType.Add);

            // The data set must be attached before any DrawKLineText call, or the added points
            // would never reach textVisual.
            textDataSet.points.Clear();
            textVisual.DataParameter = textDataSet;


            // B shares never get the title here; a later switch to an A share raises it from the
            // SecurityChanged branch instead.
            if (trendKLineHandler.OverIndicatorChecked && _security.Market != Weldalio.DataModel.Business.Markets.ShenzhenStockB && _security.Market != Weldalio.DataModel.Business.Markets.ShanghaiStockB)
            {

                SetTrendTitle(EventType.ChartStyleTheme);
            }

        }

        public void RemoveComponent()
        {
        }

        public void RegistComponent()
        {

        }

        /// <summary>
        /// Holds "BOLL", "均线" or "--"; DrawKLineTarget and IsDrawKLine branch on it, and only
        /// SetTrendTitle assigns it.
        /// </summary>
        public string OverIndicator { get; set; }

        /// <summary>
        /// Takes the first key of the checked main-indicator set and keeps only "BOLL" or "均线",
        /// mapping anything else, including an empty set's null, to "--".
        /// </summary>
        public void SetTrendTitle(EventType eventType)
        {

            HashSet<string> curMainDefaultKeys = IndexConfigs.GetCheckedMainIndicator();
            OverIndicator = curMainDefaultKeys.FirstOrDefault();
            if (OverIndicator != "BOLL" && OverIndicator != "均线")
            {
                OverIndicator = "--";
            }

            // The overlap line is hidden whenever the overlay is not visible, and the title reads
            // "K线指标:" followed by OverIndicator, for example "K线指标:BOLL".
            NotifyHostEvent?.Invoke(eventType, this, new VarityOverlappingEventArgs(true, new List<Security> { _security }, new Dictionary<Security, OverlapDetail>
                    {
                { _security,
                 new OverlapDetail{
                     TitleMsg= new List<string>{ ($"K线指标:{OverIndicator}"
                            )},
                     BrushKey=Weldalio.UI.BrushKeys.Gray8,
                     OverlapLineHide  = !trendKLineHandler.OverIndicatorVisible
                 }
}
            }, Security.BadSecurity, true));


        }
        #endregion

        #region 对外接口

        /// <summary>
        /// One branch per event in NeededEvents; security changes may init or re-title, rights and
        /// theme changes clear then re-request, data events redraw from cache, and the mouse event
        /// requests one candle.
        /// </summary>
        public void OnNotifyCustomizedEvent(EventType type, EventArgs e)
        {
            if (EventType.SecurityChanged == type)
            {
                //判断股票的性质，B股不画该指标

                SecurityChangedArgs securityChangedArgs = e as SecurityChangedArgs;
                // A null argument or a null or bad new security falls straight to the init check
                // without touching _security.
                if (securityChangedArgs is not null && !Security.IsNullOrBad(securityChangedArgs.NewSecurity))
                {
                    // Re-sending the current security skips all market handling and only ensures
                    // init has run.
                    if (securityChangedArgs.NewSecurity != _security)
                    {
                        // When switching from a B share to an A share with the overlay checked,
                        // the title is re-raised through ChartStyleTheme. That event clears the
                        // data and redraws; if visuals are not attached yet, InitVisual does it.
                        if ((_security.Market == Weldalio.DataModel.Business.Markets.ShenzhenStockB || _security.Market == Weldalio.DataModel.Business.Markets.ShanghaiStockB)
                            &&
                           ((securityChangedArgs.NewSecurity.Market == Weldalio.DataModel.Business.Markets.ShenzhenStockA || securityChangedArgs.NewSecurity.Market == Weldalio.DataModel.Business.Markets.ShanghaiStockA)))
                        {
                            // Returns in both sub-paths, which is why the init check at the end of
                            // this branch is not needed here.
                            if (trendKLineHandler.OverIndicatorChecked)
                            {
                                this._security = securityChangedArgs.NewSecurity;
                                if (_isInit)
                                {
                                    SetTrendTitle(EventType.ChartStyleTheme);
                                }
                                else
                                {
                                    InitVisual();
                                }
                                return;
                            }

                        }
                        // For any other change the security is stored first, so the B-share test
                        // and later requests use the new market.
                        this._security = securityChangedArgs.NewSecurity;
                        if (_security.Market == Weldalio.DataModel.Business.Markets.ShenzhenStockB || _security.Market == Weldalio.DataModel.Business.Markets.ShanghaiStockB)
                        {
                            // A B share gets its title under AssetAllocationState, the event whose
                            // branch here clears the cache and lines, and returns without init.
                            SetTrendTitle(EventType.AssetAllocationState);
                            return;
                        }

                    }
                }

                // Ensures the first valid security initialises the visuals exactly once.
                if (!_isInit)
                {
                    InitVisual();
                }

            }
            else if (EventType.RightStatusChanged == type || EventType.ChartFuctionSwitchStateChanged == type || EventType.ChartStyleTheme == type)
            {
                // Cached candles depend on rights and on the current indicator, so they are
                // dropped before a full re-request.
                ClearDataAndLine();
                if (EventType.RightStatusChanged == type)
                {
                    // The rights state is read from RightManager by key and converted to RightOpt
                    // before the request below, so the new candles use the new adjustment.
                    string right_fuquan_status = RightManager.instance.get_key_value("fuquan_state");
                    RightOpt = RightManager.instance.GetRight(right_fuquan_status);
                    SetTrendTitle(EventType.ChartEditRegionClosed);
                }

                // Requests AdditionalRequestCount candles, enough history for the longest
                // configured average.
                DrawKlineTargetAsync(AdditionalRequestCount);
            }
            else if (EventType.UpdateCustomizeData == type || EventType.ImportantCustomizeKlineMessage == type || EventType.TradingDateChanged == type)
            {
                // These events only redraw from what is already cached; nothing is requested.
                if (!IsDrawKLine())
                {
                    return;
                }

                DrawKLineTarget();
            }
            else if (EventType.TrandMouseXValue == type)
            {
                // Asks for one candle ending at "0" and merges it into the existing cache before
                // redrawing.
                DrawKlineTargetAsync(1);
            }
            //清除叠加数据
            else if (EventType.AssetAllocationState == type || EventType.ExchangeQuotesRecalculated == type)
            {
                // Clears without redrawing; lines reappear only after a later event requests and
                // draws again.
                ClearDataAndLine();
            }
        }

        /// <summary>
        /// Every condition must pass: not a B share, OverIndicator is "BOLL" or "均线", the overlay
        /// is both visible and checked, and the container is not mini.
        /// </summary>
        bool IsDrawKLine()
        {
            bool ret = true;
            if (this._security.Market == Weldalio.DataModel.Business.Markets.ShenzhenStockB || this._security.Market == Weldalio.DataModel.Business.Markets.ShanghaiStockB)
            {
                ret = false;
            }
            if (this.OverIndicator != "BOLL" && this.OverIndicator != "均线")
            {
                ret = false;
            }

            if (this.trendKLineHandler.OverIndicatorVisible == false || trendKLineHandler.OverIndicatorChecked == false)
            {
                ret = false;
            }
            if (Containers.IsMini)
            {
                ret = false;
            }
            return ret;

        }

        /// <summary>
        /// Replots the empty visuals so stale lines and labels vanish immediately, not just on the
        /// next draw.
        /// </summary>
        void ClearDataAndLine()
        {
            FieldValueCacheDic.Clear();
            kLineTargetVisual.ListLineParameter.Clear();
            kLineTargetVisual.DoPlot();

            this.textVisual.DataParameter.Clear();
            this.textVisual.DoPlot();
        }
        /// <summary>
        /// Checks IsDrawKLine before the request so no data is fetched when nothing would be drawn,
        /// then draws after the request completes.
        /// </summary>
        private async void DrawKlineTargetAsync(int RequestCount)
        {
            if (!IsDrawKLine())
            {
                return;
            }

            var requestlist = this.get_request_fields();
            await RequestCandleData(this._security, requestlist, "0", RequestCount);
            DrawKLineTarget();

        }
        #region 数据获取

        #region 请求数据相关

        /// <summary>
        /// Returns a new empty list whatever isOnlySubQuotes is.
        /// </summary>
        public List<QuoteField> GetQuotes(bool isOnlySubQuotes)
        {
            List<QuoteField> requestList = new List<QuoteField>();

            return requestList;
        }

        #endregion
        #region 绘制文字

        /// <summary>
        /// When bLeft is false the point moves left by the text width, so the text ends at the
        /// given X; the text is only queued and appears at the next DoPlot.
        /// </summary>
        public void DrawKLineText(string typeStr, string textColor, Point point, bool bLeft)
        {
            Brush color = Weldalio.UI.Theme.Brushes[Weldalio.UI.Theme.SolidColorBrushes.MakeOpacityBrushKey(textColor, Weldalio.UI.OpacityKeys.Opacity5)];
            var size = Weldalio.UI.Theme.Fonts.Smallest;
            var formattedText = ChartHelpers.GetFormattedText(typeStr, color, size);
            if (bLeft == false)
            {
                point.X -= formattedText.Width;
            }

            FormattedTextPoint ftp = new FormattedTextPoint(point, formattedText);
            textDataSet.points.Add(ftp);
        }

        #endregion
        #region 绘制K线目标
        /// <summary>
        /// One LineParameter per indicator value per day is rebuilt here on every DrawKLineTarget.
        /// </summary>
        readonly StraightLineVisual kLineTargetVisual = new StraightLineVisual();

        /// <summary>
        /// Maps each shown day to its indicator values; Dictionary.Add relies on
        /// GetTrendShowDayTime returning each day only once.
        /// </summary>
        Dictionary<DateTime, List<TargetDataModel>> _dcTargetLineData = new Dictionary<DateTime, List<TargetDataModel>>();
        /// <summary>
        /// Refreshes _dcTargetLineData for the current indicator, then rebuilds all lines and
        /// labels from it; an unknown indicator clears everything.
        /// </summary>
        public void DrawKLineTarget()
        {
            if (this.OverIndicator == "BOLL")
            {
                CalcCandleBollPlotData();
            }
            else if (this.OverIndicator == "均线")
            {
                CalcCandleMAPlotData();
            }
            else
            {
                ClearDataAndLine();
                return;
            }


            // Both collections are cleared before rebuilding so values from an earlier draw do not
            // accumulate.
            kLineTargetVisual.ListLineParameter.Clear();
            textVisual.DataParameter.Clear();

            #region 处理画文字相关
            foreach (var item in _dcTargetLineData)
            {

                // Lines start at 9:30, or at 9:15 when the trend collection reports auction state
                // without multi status, and always end at 15:00 of that day.
                int min = 30;

                if (DataProvider.trendDataCollection.GetAuctionState() && !DataProvider.trendDataCollection.IsMultiStatus())
                {
                    min = 15;//9：15开始
                }
                DateTime start_time = new DateTime(item.Key.Year, item.Key.Month, item.Key.Day, 9, min, 0);
                double startPointX = DataProvider.trendDataCollection.GetMouseXByDatetime(start_time);//获取点的坐标
                DateTime end_time = new DateTime(item.Key.Year, item.Key.Month, item.Key.Day, 15, 0, 0);
                double endPointX = DataProvider.trendDataCollection.GetMouseXByDatetime(end_time);//获取点的坐标

                bool bLeft = true;
                double textStartPointX = startPointX;
                // For today before noon the label is right-aligned 2 pixels inside the session
                // end; otherwise it is left-aligned at the session start.
                if (item.Key.Date == DateTime.Now.Date)
                {
                    var time = DateTime.Now;
                    if (time.Hour < 0x0C)
                    {
                        bLeft = false;
                        textStartPointX = endPointX - 2;
                    }
                }

                double pointy;

                foreach (var targetDataModel in item.Value)
                {

                    // The value passes through DirtyMissingAccuracy with 5, then is rounded to two
                    // places for both the Y position and the label; values GetMouseYbyYValue
                    // rejects get neither line nor label.
                    var dirtyValue = DirtyFunction.DirtyMissingAccuracy(targetDataModel.Value, 5);
                    if (DataProvider.trendDataCollection.GetMouseYbyYValue(Math.Round(dirtyValue, 2), out pointy))
                    {
                        //获取坐标
                        var param = GetTrendParameter(startPointX, endPointX, pointy, targetDataModel.LineColor);
                        kLineTargetVisual.ListLineParameter.Add(param);
                        // The label reads type and value, for example "MA20:12.35", and sits 16
                        // pixels above its line.
                        string typeStr = targetDataModel.TargetType + ":" + Math.Round(dirtyValue, 2).ToString("F2");
                        var pos = new Point(textStartPointX, pointy - 16);
                        DrawKLineText(typeStr, targetDataModel.LineColor, pos, bLeft);
                    }

                }

            }

            #endregion

            kLineTargetVisual.DoPlot();
            this.textVisual.DoPlot();

        }

        /// <summary>
        /// Builds a horizontal line at pointY between the two X values, using a 1-unit theme pen at
        /// Opacity5.
        /// </summary>
        LineParameter GetTrendParameter(double startPointX, double endPointX, double pointY, string penKey)
        {
            Pen pen = Weldalio.UI.Theme.Pens.MakePen(penKey, 1d, Weldalio.UI.OpacityKeys.Opacity5);
            LineParameter lineParam = new LineParameter()
            {
                LinePen = pen,
                Point1 = new Point(startPointX, pointY),
                Point2 = new Point(endPointX, pointY),
            };
            return lineParam;


        }
        #endregion
        #endregion

        #region Request and cache datafields

        /// <summary>
        /// Extra candles added on top of the longest average, so it has history before the first
        /// shown day.
        /// </summary>
        private int _addRequestMaxDay = 10;
        /// <summary>
        /// 补充请求多少K线根数
        /// </summary>
        private int _additionalRequestCount = 130;

        /// <summary>
        /// 补充请求多少交易日
        /// </summary>
        public int AdditionalRequestCount {
            get
            {
                // For example, with a base of 130 and a longest average of 250 this gives 250 + 10
                // = 260; with a longest average of 60 it gives 130 + 10 = 140. Moving-average
                // parameters are used even when BOLL is shown.
                return Math.Max(_additionalRequestCount, IndicatorParamterManager.GetInstance().GetParamList(IndicatorKeys.CandleMaPack, KLinePeriod).Max())
                    + _addRequestMaxDay;//多请求10天
            }
            // Only the base changes; the maximum with the average parameters and the extra 10
            // still apply.
            set { _additionalRequestCount = value; }
        }

        /// <summary>
        /// Requests the full AdditionalRequestCount for the given security with the current
        /// RightOpt and returns true once the request finishes.
        /// </summary>
        public async Task<bool> RequestDataAsync(Security _security, RightArgs rightOpt)
        {
            var requestlist = get_request_fields();
            await RequestCandleData(_security, requestlist, "0", AdditionalRequestCount);
            return true;
        }


        /// <summary>
        /// request core and update view
        /// k kline数据
        /// </summary>
        /// <param name="security"></param>
        /// <param name="requestlist"></param>
        /// <param name="endtime"></param>
        /// <param name="request_count"></param>
        /// <param name="ispush"></param>
        public async Task<int> RequestCandleData(Security security, List<QuoteField> requestlist, string endtime, int request_count, bool ispush = false)
        {
            // Every path returns 0; the useful effect is the cache update in CacheReplyData.
            if (Security.IsNullOrBad(security))
            {
                return 0;
            }
            var candle_replied = await DataCenterExtension.RequestCandleV2(Weldalio.Sdk.NewProtocol.DataCenter, security,
                this.KLinePeriod,
                request_count, endtime, requestlist, this.RightOpt);
            // The time conversion is built from the _security field, not from the security
            // argument.
            var convertArg = Helpers.GetTimeConvertArg(_security, false, _security);
            var candleData = new CandleReplyDataV2(candle_replied, this.KLinePeriod, convertArg);

            // Drops a reply whose period no longer matches KLinePeriod.
            if (candleData.period != this.KLinePeriod)
            {
                return 0;
            }
            if (candleData.data == null || candleData.data.Count <= 0)
            {
                return 0;
            }

            this.CacheReplyData(candleData, security);

            return 0;
        }
        /// <summary>
        /// 缓存kline数据
        /// </summary>
        /// <param name="candle_replied"></param>
        /// <param name="security"></param>
        public void CacheReplyData(CandleReplyDataV2 candle_replied, Security security)
        {
            // A reply for another security, for example one that arrives after a switch, is not
            // merged into the cache when both securities are valid.
            if (!Weldalio.Core.Security.IsNullOrBad(candle_replied.RequestSecurity) && !Weldalio.Core.Security.IsNullOrBad(this._security))
            {
                if (candle_replied.RequestSecurity != this._security)
                    return;
            }
            // 计算该点类型是否需要特殊处理（目前只处理缺失值的情况）
            bool bMissingValue = candle_replied.data.Count <= 2;
            // Parsed candles are written into FieldValueCacheDic; replies with two or fewer
            // candles, such as the single-candle mouse request, take the missing-value path.
            CommonHelpers.ParsingCandleData(candle_replied, security, bMissingValue, "OverIndicatorManage", KLinePeriod, FieldValueCacheDic);
        }

        public List<QuoteField> get_request_fields()
        {
            // A HashSet makes adding an existing field or removing an absent one harmless; for
            // example a futures contract ends with 7 + 3 − 1 = 9 fields.
            var requestlist = new HashSet<QuoteField>()
                            {
                                QuoteFields.transaction_volume,
                                QuoteFields.transaction_amount,
                                QuoteFields.turnover_rate,
                                QuoteFields.high,
                                QuoteFields.low,
                                QuoteFields.open,
                                QuoteFields.close
                            };
            if (_security.Market.IsFutureOrSpot() || _security.Market.IsOption())
            {
                requestlist.Add(QuoteFields.pre_settlement);
                requestlist.Add(QuoteFields.settlement_price);
                requestlist.Add(QuoteFields.position);
                requestlist.Remove(QuoteFields.turnover_rate);
            }
            //添加科创板和创业板请求盘后数据
            if (SecurityToBlock.instance.IsCYB_KCB(_security))
            {
                requestlist.Add(QuoteFields.AfterVolume);
                requestlist.Add(QuoteFields.AfterMoney);
            }
            //港股美股指的字段。屏蔽字段：成交量成交额，换手率
            if (_security.Market.IsOneOfForeign() || _security.Market.Equals(Markets.PreciousMetal))
            {
                requestlist.Remove(QuoteFields.transaction_volume);
                requestlist.Remove(QuoteFields.transaction_amount);
                requestlist.Remove(QuoteFields.turnover_rate);
            }
            return requestlist.ToList();
        }
        #endregion
        #region 按需获取缓存数据
        /// <summary>
        /// 取可见起始点往前MoreCount个点起的缓存数据
        /// </summary>
        /// <param name="MoreCount">指标往前推的数量</param>
        /// <returns></returns>
        public Dictionary<DateTime, Dictionary<Field, FieldValue>> GetPartialCacheData(int MoreCount, out int firstIndex, out int lastindex)
        {
            // Both indices stay 0 when the cache or the shown-day list is empty.
            firstIndex = 0;
            lastindex = 0;
            var ret = new Dictionary<DateTime, Dictionary<Field, FieldValue>>();
            if (FieldValueCacheDic.Count == 0 || listDateTime.Count == 0)
            {
                return ret;
            }
            // SortedDictionary keys are ascending, so positions here match the positions in the
            // list built below.
            var fieldValueDicList = FieldValueCacheDic.Keys.ToList();

            int firstIndexTmp = fieldValueDicList.IndexOf(listDateTime[0]);
            // For example, with 300 cached days, the first shown day at 280 and MoreCount 60, the
            // start is 220, 80 entries are returned, firstIndex is 60, and five shown days give
            // lastindex 64.
            int tmep = firstIndexTmp - MoreCount;//指标往前推的数量
            int index = tmep < 0 ? 0 : tmep;

            // If the first shown day is not cached, IndexOf gives −1, the start clamps to 0, the
            // whole cache is returned and firstIndex is −1.
            firstIndex = firstIndexTmp - index;

            int maxIndex = fieldValueDicList.Count - 1;
            lastindex = firstIndex + listDateTime.Count - 1;

            List<KeyValuePair<DateTime, Dictionary<Field, FieldValue>>> list = FieldValueCacheDic.ToList();

            // Copies from the start through the end of the cache, not only up to the last shown
            // day.
            for (int i = index; i <= maxIndex; i++)
            {
                var kv = list[i];
                ret.Add(kv.Key, kv.Value);
            }
            return ret;
        }

        /// <summary>
        /// Discards both index outputs and returns only the entries.
        /// </summary>
        public Dictionary<DateTime, Dictionary<Field, FieldValue>> GetPartialCacheData(int MoreCount = 0)
        {
            return GetPartialCacheData(MoreCount, out int fistindex, out int lastindex);
        }

        /// <summary>
        /// 分时横坐标的时间序列的前X个点，
        /// </summary>
        /// <returns></returns>
        public List<DateTime> GetTrendShowDayTime()
        {
            var listTime = DataProvider.trendDataCollection.GetXAxis().scales;
            List<DateTime> listOfDay = new List<DateTime>();
            // Samples every 241st axis index, converting each to its date; with 723 scales,
            // indices 0, 241 and 482 give at most three distinct days.
            for (int i = 0; i < listTime.Count(); i += 241)
            {
                var time = DataProvider.trendDataCollection.GetDatetimeByIndex(i, true);
                DateTime day = new DateTime(time.Year, time.Month, time.Day);
                listOfDay.TryAddWithoutDuplicates(day);
            }
            return listOfDay;
        }

        #endregion

        #region 均线画线
        /// <summary>
        /// Computes each shown and non-zero average over closing prices from MoreCount days before
        /// the first shown day, then stores each average's value at every shown day's own candle.
        /// </summary>
        public void CalcCandleMAPlotData()
        {

            _dcTargetLineData.Clear();
            var ls_paramlist = IndicatorParamterManager.GetInstance().GetParamList(IndicatorKeys.CandleMaPack, this.KLinePeriod);
            listDateTime = GetTrendShowDayTime();
            // Passing the longest period back gives the first shown day enough earlier closes for
            // every average.
            var dcData = GetPartialCacheData(ls_paramlist.Max());
            if (dcData.Count == 0)
            {
                return;
            }
            var listClose = new List<double>();
            var listDate = dcData.Keys.ToList();

            for (int i = 0; i < dcData.Count; i++)
            {
                var time = listDate[i];
                double close = dcData[time][QuoteFields.close].ValueAsDouble();
                listClose.Add(close);


            }


            var listMaIndex = new List<int>();
            var listInfo = new List<IndicatorLineInfo>();
            //sma get ma
            var listLineInfo = IndicatorParamterManager.GetInstance().GetLineInfoList(IndicatorKeys.CandleMaPack, KLinePeriod);
            var _linevisulList = new List<List<double>>();//用来绘制MA5,MA10,MA20，只要不为空，就绘制
            for (int i = 0; i < ls_paramlist.Count(); i++)
            {
                // Only averages that are shown and have a non-zero period are kept; listMaIndex
                // and listInfo stay parallel to _linevisulList so index i matches across all
                // three.
                if (listLineInfo[i].IsShow && ls_paramlist[i] != 0)
                {
                    listMaIndex.Add(ls_paramlist[i]);
                    listInfo.Add(listLineInfo[i]);
                    _linevisulList.Add(formulas.moving_average(listClose, ls_paramlist[i]));

                }
            }
            //分日循环
            foreach (var day in listDateTime)
            {
                int end = 0;
                var targetlist = new List<TargetDataModel>();
                for (int i = 0; i < _linevisulList.Count(); i++)
                {
                    // Only a series as long as listClose lines up with listDate, so its index can
                    // be used as a date position.
                    if (_linevisulList[i].Count == listClose.Count)
                    {
                        //方法BinarySearch 在已排序的列表中搜索值，返回被搜索的那个点的下标，不存在则返回负数
                        end = listDate.BinarySearch(day);
                        if (end <= _linevisulList[i].Count - 1 && end >= 0)
                        {
                            TargetDataModel targetdata = new TargetDataModel
                            {
                                TargetType = "MA" + listMaIndex[i].ToString(),
                                Value = _linevisulList[i][end],
                                LineColor = listInfo[i].ColorIndex
                            };
                            targetlist.Add(targetdata);
                        }

                    }


                }
                // Each day is added even with an empty list, so it then draws nothing.
                _dcTargetLineData.Add(day, targetlist);

            }

        }
        #endregion

        #region boll线
        /// <summary>
        /// The first two BOLL parameters feed get_boll_data, and the third and fourth are periods
        /// for two extra moving averages; up to five lines per day come from the first five
        /// line-info entries.
        /// </summary>
        public void CalcCandleBollPlotData()
        {
            _dcTargetLineData.Clear();
            listDateTime = GetTrendShowDayTime();
            var ls_paramlist = IndicatorParamterManager.GetInstance().GetParamList(IndicatorKeys.CandleBollPack, KLinePeriod);
            var dcData = GetPartialCacheData(ls_paramlist.Max());
            if (dcData.Count == 0)
            {
                return;
            }

            var listClose = new List<double>();
            var listDate = dcData.Keys.ToList();
            for (int i = 0; i < dcData.Count; i++)
            {
                var time = listDate[i];

                double close = dcData[time][QuoteFields.close].ValueAsDouble();
                listClose.Add(close);
            }
            //boll
            double[] daybolllinedata_mid = new double[listClose.Count];
            double[] daybolllinedata_upper = new double[listClose.Count];
            double[] daybolllinedata_lower = new double[listClose.Count];

            formulas.get_boll_data((listClose).ToArray(), daybolllinedata_mid, daybolllinedata_upper, daybolllinedata_lower, ls_paramlist[0], ls_paramlist[1]);//获取boll

            //ma
            var _boll_sma_data = new List<List<double>>();
            _boll_sma_data.Add(new List<double>());
            _boll_sma_data.Add(new List<double>());
            _boll_sma_data[0] = formulas.moving_average(listClose, ls_paramlist[2]);
            _boll_sma_data[1] = formulas.moving_average(listClose, ls_paramlist[3]);
            //色彩
            var listInfo = IndicatorParamterManager.GetInstance().GetLineInfoList(IndicatorKeys.CandleBollPack, KLinePeriod);
            // Kept across days: it is found once with IndexOf, then advanced by one per day. For
            // example, a first day at 120 gives 120, 121, 122.
            int end = 0;
            //分日，分时间点循环
            foreach (var day in listDateTime)
            {
                // Days are looked up until one is found. Later days are taken as the next cache entries,
                // which relies on the shown days being consecutive trading days in the cache.
                if (end <= 0)
                {
                    end = listDate.IndexOf(day);
                }
                else
                {
                    end++;
                }
                // A day outside the series is skipped entirely and gets no entry in
                // _dcTargetLineData.
                if (end <= daybolllinedata_mid.Length - 1 && end >= 0)
                {

                    var targetlist = new List<TargetDataModel>();
                    for (int i = 0; i < 5; i++)
                    {
                        if (listInfo[i].IsShow)
                        {
                            // An unrecognised DisplayName keeps the value 0 and is labelled with
                            // its own name.
                            string type = listInfo[i].DisplayName;
                            //BOLL-SMA
                            double value = 0;
                            if (listInfo[i].DisplayName == "MID")
                            {
                                value = daybolllinedata_mid[end];
                            }
                            else if (listInfo[i].DisplayName == "UPPER")
                            {
                                value = daybolllinedata_upper[end];
                            }
                            else if (listInfo[i].DisplayName == "LOWER")
                            {
                                value = daybolllinedata_lower[end];
                            }
                            else if (listInfo[i].DisplayName == "MA1")
                            {
                                // An empty average series yields NaN, and the label is the period,
                                // for example "MA10", instead of "MA1".
                                value = _boll_sma_data[0].Count == 0 ? Double.NaN : _boll_sma_data[0][end];
                                type = "MA" + ls_paramlist[2];

                            }
                            else if (listInfo[i].DisplayName == "MA2")
                            {
                                value = _boll_sma_data[1].Count == 0 ? Double.NaN : _boll_sma_data[1][end];
                                type = "MA" + ls_paramlist[3];


                            }
                            TargetDataModel targetdata = new TargetDataModel
                            {
                                TargetType = type,
                                Value = value,
                                LineColor = listInfo[i].ColorIndex
                            };
                            targetlist.Add(targetdata);

                        }

                    }
                    _dcTargetLineData.Add(day, targetlist);

                }
            }
        }
        #endregion

        #endregion
    }
}
