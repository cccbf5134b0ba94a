/*
 * Loads, caches and formats the trade list for the current security. RequestAllStart stops any
 * running feed, reads the previous close or settlement used for price colours, makes sure session
 * data is stored, then loads the newest trades and subscribes to live ones. History replies and
 * pushes both go through SaveaDataToDir into BigDataList. GetFirstIndex and ShowPushData then
 * choose where the visible window sits, and ShowDataToView with insert_to_dr turns the window into
 * coloured cell values and open/close labels. Settings, market and security changes restart the
 * sequence, and all window moves go through the FirstIndex setter.
 */
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.Extension;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Util;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;
using static Weldalio.Table.PushJobsExtension;

namespace Weldalio.Widgets
{
    /// <summary>
    /// 逐笔成交 base
    /// </summary>  
    internal partial class IndexFuturesLayout : Widget, ISecuritySettable
    {
        public Core.Security Security
        {
            get { return _security; }
            set
            {
                // Setting the same security again is ignored. Any other value clears the view
                // state and reloads through SecurityChanged.
                if (value == _security)
                    return;
                _security = value;
                SecurityChanged();
            }
        }

        public bool EnableBindVisibleChangedHandle
        {
            get { return _EnableBindVisibleChangedHandle; }
            set
            {
                // The equality guard keeps on_applied from being subscribed to SettingsApplied
                // more than once.
                if (_EnableBindVisibleChangedHandle != value)
                {
                    _EnableBindVisibleChangedHandle = value;
                    if (_EnableBindVisibleChangedHandle)
                    {
                        ModuleHost.SettingsApplied += on_applied;
                    }
                    else
                    {
                        ModuleHost.SettingsApplied -= on_applied;
                    }
                }
            }
        }

        private bool _EnableBindVisibleChangedHandle;

        private void DefaultLayout_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var old_value = (bool)e.NewValue;
        }

        private void on_applied()
        {
            // Trade times are converted when they are cached, so a changed time-zone choice needs
            // a full reload through SecurityChanged to rebuild the rows.
            bool use_local_time = personal_center.instance.GetValue("function_set/other_settle/exchange_local_time") == "true";
            if (use_local_time == _showExchangeTime)
                return;
            _showExchangeTime = use_local_time;
            SecurityChanged();
        }

        //切换证券;
        private void SecurityChanged()
        {
            // The selection and the hint are reset even while hidden. Data is only requested when
            // the widget is visible.
            _data_grid.UnselectAll();
            Tipborder.Visibility = Visibility.Collapsed;
            if (!IsVisible)
                return;
            ResizeColumnWidth();
            RequestAllStart();
        }

        //重置表头宽度;
        private void ResizeColumnWidth()
        {
            // Runs only after the grid has generated all five columns. Before that, the Columns
            // indexes below would not exist.
            if (_data_grid.Columns.Count > 4)
            {
                var viewableWidth = ActualWidth - (_data_grid.BorderThickness.Left + _data_grid.BorderThickness.Right);

                if (_security.Market == Markets.ForeignFutures || _security.Market == Markets.SpecialFutures
                    || _security.Market.IsHongKongFutures() || _security.Market == Markets.LondonIce || _security.Market.IsCMERealtimeMarket())
                {
                    // Dividing by row_height (25) gives 10/25, 10/25 and 5/25 of the width, which
                    // is 40%, 40% and 20%. The position increase and open/close columns are
                    // collapsed for these markets.
                    _data_grid.Columns[0].Width = viewableWidth * 10 / row_height;
                    _data_grid.Columns[1].Width = viewableWidth * 10 / row_height;
                    _data_grid.Columns[2].Width = viewableWidth * 5 / row_height;
                    _data_grid.Columns[3].Width = 0;
                    _data_grid.Columns[4].Width = 0;

                    _data_grid.Columns[2].Visibility = Visibility.Visible;
                    _data_grid.Columns[3].Visibility = Visibility.Collapsed;
                    _data_grid.Columns[4].Visibility = Visibility.Collapsed;
                }
                else if (_security.Market == Markets.IndexOption)
                {
                    // 13, 14, 8, 8 and 7 fiftieths are 26%, 28%, 16%, 16% and 14%, which sum to
                    // the full viewable width.
                    _data_grid.Columns[0].Width = viewableWidth * 13 / 50;
                    _data_grid.Columns[1].Width = viewableWidth * 14 / 50;
                    _data_grid.Columns[2].Width = viewableWidth * 8 / 50;
                    _data_grid.Columns[3].Width = viewableWidth * 8 / 50;
                    _data_grid.Columns[4].Width = viewableWidth * 7 / 50;


                    _data_grid.Columns[2].Visibility = Visibility.Visible;
                    _data_grid.Columns[3].Visibility = Visibility.Visible;
                    _data_grid.Columns[4].Visibility = Visibility.Visible;
                }
                else
                {
                    _data_grid.Columns[0].Width = viewableWidth * 13 / 50;
                    _data_grid.Columns[1].Width = viewableWidth * 14 / 50;
                    _data_grid.Columns[2].Width = viewableWidth * 8 / 50;
                    _data_grid.Columns[3].Width = viewableWidth * 8 / 50;
                    _data_grid.Columns[4].Width = viewableWidth * 7 / 50;

                    _data_grid.Columns[2].Visibility = Visibility.Visible;
                    _data_grid.Columns[3].Visibility = Visibility.Visible;
                    _data_grid.Columns[4].Visibility = Visibility.Visible;
                }
            }
        }

        //请求数据
        public async void RequestAllStart()
        {
            // Stopping first clears the cache and subscription, so rows of the previous security
            // never mix with the new one.
            StopDataFeed();

            if (Core.Security.IsNullOrBad(Security) || RowCount <= 0)
                return;
            //处理期货类型昨结更新;
            if (Security.Market.IsFutureOrSpot() || Security.Market.IsOption())
            {
                if (!_fields.Contains(QuoteFields.pre_settlement))
                {
                    _fields.Add(QuoteFields.pre_settlement);
                }
            }
            if (!Security.Market.IsFutureOrSpot() && !Security.Market.IsOption())
            {
                if (_fields.Contains(QuoteFields.pre_settlement))
                {
                    _fields.Remove(QuoteFields.pre_settlement);
                }
            }

            //更新前收;
            var rsp = new RealtimeReplyData(await Sdk.NewProtocol.DataCenter.RequestRealtimeV2(Security, _fields));
            // No realtime data for the current security (for example after it changed during the
            // await) ends the load here.
            if (!rsp.data.ContainsKey(_security))
                return;
            Dictionary<Core.Field, object> kv = rsp.data[_security];
            if (kv.TryGetValue(QuoteFields.prev_close, out var rawValue))
            {
                // The previous close is the default reference. For futures, spot and options, a
                // non-NaN previous settlement replaces it. Example: close 100.0 and settlement
                // 99.5 give pre_close 99.5.
                pre_close = kv[QuoteFields.prev_close].ValueAsDouble();
                if (Security.Market.IsFutureOrSpot() || Security.Market.IsOption())
                {
                    if (kv.ContainsKey(QuoteFields.pre_settlement))
                    {
                        var pre_settle = kv[QuoteFields.pre_settlement].ValueAsDouble();
                        if (!double.IsNaN(pre_settle))
                        {
                            pre_close = pre_settle;
                        }
                    }
                }
            }

            var sesstion_security = _security;
            // If no session info is stored for the security, it is fetched and saved before
            // history is loaded. Both paths then load history.
            if (string.IsNullOrEmpty(time_zone_market_info_service.instance.GetSession(sesstion_security)))
            {
                Core.Protocols.DataResponseV2 result = await Sdk.NewProtocol.DataCenter.RequestTodayTimeInfoV2(sesstion_security);
                var rsptd = result.AsString();
                time_zone_market_info_service.instance.SaveData(sesstion_security, rsptd);
                request_transaction_history_data();
            }
            else
            {
                request_transaction_history_data();
            }
        }

        private async void request_transaction_history_data()
        {
            // RequestCount is set to RowCount so that DoHistoryData does not treat this reply as
            // an upward page.
            RequestCount = RowCount;
            // Start 0 with RowCount asks for the latest RowCount trades. The reply is built on the
            // thread pool.
            var rsp_v2 = await Sdk.NewProtocol.DataCenter.RequestTradeHistoryV2(_security, 0, RowCount, TradeFields);
            var rsp = await Task.Run(() => new TradeHistoryReplyData(rsp_v2));

            if (!rsp.Code.Equals(_security))
                return;
            // The cache is cleared only after a matching reply arrives, then refilled, and the
            // window is pinned to the newest rows by the None action.
            ClearBigList();
            DoHistoryData(rsp, KeyAction.None);

            HistoryPushJobs?.Stop();
            HistoryPushJobs?.Clear();
            // The live subscription is replaced only while visible, so a hidden widget loads
            // history but receives no pushes.
            if (IsVisible)
            {
                var pushjob = Sdk.NewProtocol.DataCenter.SubscribeTradeHistoryV2(Security, TradeFields);
                pushjob.Pushed += HistoryPushJobr_Pushed;
                HistoryPushJobs.Add(pushjob);
            }
        }

        private void HistoryPushJobr_Pushed(Core.Protocols.DataPushJob pushjob, Core.Protocols.DataResponse data_response)
        {
            // Each push is wrapped as a trade reply and merged like history, but with the
            // Subscribe action, so the window is moved by ShowPushData rather than GetFirstIndex.
            TradeHistoryReplyData rsp = new TradeHistoryReplyData(data_response as Core.Protocols.DataResponseV2);
            done_subscribe_data(rsp, KeyAction.Subscribe);
        }

        public void DoHistoryData(TradeHistoryReplyData reply, KeyAction action)
        {
            // A null reply or null data leaves IsKeyOrPageUp set.
            if (reply == null || reply.data == null)
                return;
            int reply_count = reply.data.Count;
            // An empty reply ends any pending upward request. A full load with no trades shows
            // blank rows at index 0.
            if (reply_count == 0)
            {
                IsKeyOrPageUp = false;
                if (action == KeyAction.None)
                {
                    FirstIndex = 0;
                }
                return;
            }
            //剔除冗余数据;
            if (action == KeyAction.KeyUp || action == KeyAction.PageUp)
            {
                // For upward pages the last item is always dropped, and the first is also dropped
                // when the reply filled the request. Example: 22 requested and 22 received keep
                // 20.
                if (reply_count >= RequestCount)
                {
                    reply.data.RemoveAt(0);
                }
                reply.data.RemoveAt(reply.data.Count - 1);
            }

            int count = 0;
            foreach (TradeHistroyDataItem i in reply.data)
            {
                if (SaveaDataToDir(i, action))
                {
                    count++;
                }
            }
            lock (_sync)
            {
                // Older trades are appended after newer ones, so the cache is re-sorted by trade
                // time before the window is recalculated.
                BigDataList = BigDataList.OrderBy(c => c.Key).ToList();
            }
            // The window move and the reset of the pending flag run synchronously on the widget's
            // dispatcher, because they repaint the grid.
            Dispatcher.Invoke(new Action(() =>
            {
                GetFirstIndex(action, count);
                IsKeyOrPageUp = false;
            }));
        }

        public void done_subscribe_data(TradeHistoryReplyData pushdata, KeyAction action)
        {
            if (Core.Security.IsNullOrBad(pushdata.Code) || !pushdata.Code.Equals(_security))
            {
                return;
            }
            foreach (var item in pushdata.data)
            {
                if (SaveaDataToDir(item, action))
                {
                    PushCount++;
                }
            }
            // Cached rows always grow, but the view is refreshed at most once every half second.
            // Pushes inside that time are cached and counted but not painted until the next
            // refresh, which then takes all rows added since the last one.
            if ((DateTime.Now - PrePushTickCount).TotalSeconds <= 0.5)
            {
                return;
            }
            PrePushTickCount = DateTime.Now;
            // The repaint runs synchronously on the widget's dispatcher. PushCount is reset only
            // afterwards, because ShowPushData reads it.
            Dispatcher.Invoke(new Action(() =>
            {
                ShowPushData();

            }));
            PushCount = 0;
        }

        /// <summary>
        /// 是否显示提示信息
        /// </summary>
        private void ShowPushData()
        {
            var DataListCount = GetBigDataListCount();
            // Example: 120 cached, 20 rows and 5 new pushes give index 100. The view follows if
            // FirstIndex was 95, which was the newest window before the pushes. Otherwise the hint
            // is shown.
            int index = DataListCount - RowCount;
            // The view follows new trades if the cache is small, or if it was showing the newest
            // rows before the pushes counted in PushCount; otherwise the hint is shown.
            if (index <= PushCount || FirstIndex == (index - PushCount))
            {
                FirstIndex = GetBigDataListCount() - RowCount;
            }
            else
            {
                ShowTipMessage();
            }
        }

        /// <summary>
        /// 动画Border
        /// </summary>
        private void ShowTipMessage()
        {
            // The slide-in starts only when the hint was hidden, so repeated pushes do not restart
            // the animation.
            if (Tipborder.Visibility == Visibility.Visible)
            {
                return;
            }
            Tipborder.Visibility = Visibility.Visible;

            TranslateTransform translate = new TranslateTransform();
            // The bar starts shifted down by its own height and is animated to offset 0, so it
            // slides up into place.
            DoubleAnimation animation = AnimationCacheHelper.GetDoubleAnimation(Tipborder.ActualHeight, 0, 1000, true);
            Tipborder.RenderTransform = translate;
            translate.Y = Tipborder.ActualHeight;
            translate.BeginAnimation(TranslateTransform.YProperty, animation);
        }

        private void GetFirstIndex(KeyAction action, int datacount)
        {
            // Without visible rows there is no window to position.
            if (RowCount <= 0)
            {
                return;
            }

            switch (action)
            {
                case KeyAction.KeyUp:
                    // An upward page runs only when FirstIndex is 0 and prepends datacount older
                    // trades. Moving to datacount - 1 shows one older trade above the previous
                    // top. Example: 10 added gives FirstIndex 9.
                    FirstIndex = FirstIndex + datacount - 1;
                    break;
                case KeyAction.KeyDown:
                    FirstIndex = FirstIndex + 1;
                    break;
                case KeyAction.PageUp:
                    // Subscribe leaves the window unchanged, because ShowPushData handles pushes.
                    // None and unknown actions pin the window to the newest rows.
                    FirstIndex = FirstIndex - RowCount;
                    break;
                case KeyAction.Subscribe:
                    break;
                case KeyAction.None:
                default:
                    FirstIndex = GetBigDataListCount() - RowCount;
                    break;
            }
        }


        public bool SaveaDataToDir(Core.TradeHistroyDataItem i, KeyAction action)
        {
            lock (_sync)
            {
                try
                {
                    // Missing fields keep bad_value, and their ValueAsDouble result is stored as
                    // is.
                    DateTime dt = i.date_time;
                    Core.FieldValue latestObj = Core.FieldValue.bad_value;
                    Core.FieldValue latestTransactionVolumeObj = Core.FieldValue.bad_value;
                    Core.FieldValue volClass = Core.FieldValue.bad_value;
                    Core.FieldValue positionIncrease = Core.FieldValue.bad_value;
                    i.values.TryGetValue(QuoteFields.latest, out latestObj);
                    i.values.TryGetValue(QuoteFields.latest_transaction_volume, out latestTransactionVolumeObj);
                    i.values.TryGetValue(QuoteFields.volclass, out volClass);
                    i.values.TryGetValue(QuoteFields.position_increase, out positionIncrease);

                    // The offset is the difference between the target zone's hours (plus 1 for
                    // daylight saving) and the source zone's hours. Example: TimeZoneConvert
                    // -28800, TimeZone 0 and no daylight saving give 8, so 01:30:00 shows as
                    // 09:30:00.
                    var arg = Helpers.GetTimeConvertArg(_security, _showExchangeTime, _security);
                    //换算
                    var standard_offset_hours = -arg.TimeZoneConvert / 3600 + (arg.IsDayLightConvert ? 1 : 0)
                        - (-arg.TimeZone / 3600 + (arg.IsDayLight ? 1 : 0));
                    var row_value = new row_item_data
                    {
                        time = dt.AddHours(standard_offset_hours).ToString("HH:mm:ss"),
                        latest = latestObj.ValueAsDouble(),
                        latest_transaction_volume = latestTransactionVolumeObj.ValueAsDouble(),
                        volclass = volClass.ValueAsDouble(),
                        position_increase = positionIncrease.ValueAsDouble(),
                    };
                    // double.MinValue marks a missing position increase. It is replaced with the
                    // value from the last cached row, which is the latest cached trade only when
                    // pushes arrive in order.
                    if (row_value.position_increase == double.MinValue && BigDataList.Count > 0)//持仓增量开平采集未必能争取第一笔，下次使用现有的数据
                    {
                        row_value.position_increase = BigDataList[BigDataList.Count - 1].Value.position_increase;
                    }

                    // A NaN volume rejects the trade, except for precious metal markets, which
                    // keep it.
                    if (double.IsNaN(row_value.latest_transaction_volume) && Security.Market.IsNotOneOf(Markets.PreciousMetal))
                    {
                        //失败了 直接忽略；
                        return false;
                    }
                    // Appended at the end. Callers that add out of order rely on the sort in
                    // DoHistoryData.
                    BigDataList.Add(new KeyValuePair<DateTime, row_item_data>(dt, row_value));
                    return true;
                }
                catch
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// 控件显示所有数据
        /// </summary>
        private void ShowDataToView(int CacheIndex, List<KeyValuePair<DateTime, row_item_data>> DataList)
        {
            // Fills every visible row from the window starting at CacheIndex. Rows beyond the
            // cache count are blanked.
            if (_data_table.Rows.Count <= 0)
            {
                return;
            }
            int DataListCount = DataList.Count;
            for (var i = 0; i < RowCount; i++)
            {
                var dr = _data_table.Rows[i];
                if (dr == null)
                {
                    return;
                }
                // Example: 5 cached, 20 rows and CacheIndex 0 fill rows 0 to 4 and blank rows 5 to
                // 19.
                if (i < DataListCount)
                {
                    insert_to_dr(DataList[i + CacheIndex].Value, dr);
                    continue;
                }

                row_item_data emptyvalue = new row_item_data
                {
                    time = "",
                    latest = 0,
                    volclass = 0,
                    latest_transaction_volume = 0,
                    position_increase = 0,
                    IsBad = true
                };
                insert_to_dr(emptyvalue, dr);
            }
            if (FirstIndex == (GetBigDataListCount() - RowCount))
            {
                //下滚到最后，关掉提示消息
                Tipborder.Visibility = Visibility.Collapsed;
            }
        }

        private void insert_to_dr(row_item_data item, DataRow dr)
        {
            try
            {
                // Blank rows get the same empty typed values as InitDataTable.
                if (item.IsBad)
                {
                    dr[DEAL_TIME] = new TradeHistoryRowValue("", "", null, ThickNessHelper.zero);
                    dr[PRICE] = new TradeHistoryItemDataValue("");
                    dr[COUNT] = new TradeHistoryItemDataValue("");
                    dr[RISE] = new TradeHistoryItemDataValue("");
                    dr[PROPERTY] = new TradeHistoryItemDataValue("");
                    return;
                }
                string time = item.time;
                var latest = item.latest;
                var volClass = (int)item.volclass;
                var latestTransactionVolume = item.latest_transaction_volume;
                var positionIncrease = item.position_increase;
                //开平
                var openOrClose = string.Empty;
                var risecolor = BrushKeys.DataUnchanged;
                var risevalue = positionIncrease.ToString("F0");
                //现手1-买入 5-卖出 7-中性;
                var volumecolor = BrushKeys.DataUnchanged;
                bool isBuyVolClass = false;
                // Going by this code, volClass 5 is coloured as rising and treated as the buy side
                // for the labels, 1 is coloured as falling, and other values stay unchanged and
                // count as the sell side.
                if (volClass == 5)
                {
                    volumecolor = BrushKeys.DataRise;
                    isBuyVolClass = true;
                }
                else if (volClass == 1)
                {
                    volumecolor = BrushKeys.DataFall;
                    isBuyVolClass = false;
                }
                //增仓1-多开 2-空平 3-多换 4-空换 5-双开 6-双平
                if (positionIncrease > 0)
                {
                    risevalue = "+" + risevalue;
                    risecolor = BrushKeys.DataRise;
                    //买开+卖开
                    if ((latestTransactionVolume != positionIncrease) && isBuyVolClass)
                    {
                        openOrClose = "多开";
                    }
                    if ((latestTransactionVolume != positionIncrease) && !isBuyVolClass)
                    {
                        openOrClose = "空开";
                    }
                    if (latestTransactionVolume == positionIncrease)
                    {
                        openOrClose = "双开";
                    }
                }
                else if (positionIncrease < 0)
                {
                    risecolor = BrushKeys.DataFall;
                    if ((latestTransactionVolume + positionIncrease != 0) && !isBuyVolClass)
                    {
                        openOrClose = "多平";
                    }
                    if ((latestTransactionVolume + positionIncrease != 0) && isBuyVolClass)
                    {
                        openOrClose = "空平";
                    }
                    if (latestTransactionVolume + positionIncrease == 0)
                    {
                        openOrClose = "双平";
                    }
                }
                else
                {
                    // A zero increase is shown as "+0", and the label depends only on the side.
                    risevalue = "+" + risevalue;
                    openOrClose = isBuyVolClass ? "多换" : "空换";
                }

                // NaN fails both comparisons above, so it reaches the zero branch, which sets a
                // side label. Its text is then replaced with "--".
                if (double.IsNaN(positionIncrease))
                {
                    risevalue = "--";
                }
                var pclr = BrushKeys.DataUnchanged;
                // The price colour compares the trade price with pre_close. It is formatted to the
                // security's decimal count, for example "F2" for two decimals.
                if (latest > pre_close)
                {
                    pclr = BrushKeys.DataRise;
                }
                else if (latest < pre_close)
                {
                    pclr = BrushKeys.DataFall;
                }

                dr[DEAL_TIME] = new TradeHistoryRowValue("", time, null, ThickNessHelper.zero);
                dr[PRICE] = new TradeHistoryItemDataValue(latest.ToString("F" + collection_profile.GetCodeDecimal(Security).ToString()), pclr);
                dr[COUNT] = new TradeHistoryItemDataValue(latestTransactionVolume.ToString("F0"), volumecolor);
                dr[RISE] = new TradeHistoryItemDataValue(risevalue, risecolor);
                dr[PROPERTY] = new TradeHistoryItemDataValue(openOrClose, BrushKeys.DataFieldValue);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        //表头高度改变;
        public void ResizeCloumnHeight()
        {
            var viewableHeight = ActualHeight;
            // 30 pixels are reserved for the hint bar. Example: ActualHeight 290 leaves 260,
            // giving 10 rows of 26 pixels each, so the rows fill the space exactly.
            viewableHeight = ActualHeight - 30;//减去消息提示栏高度
            if (viewableHeight <= 0)
            {
                return;
            }
            RowCount = (int)(viewableHeight / row_height);
            if (RowCount > 0)
            {
                _data_grid.RowHeight = viewableHeight / RowCount;
            }
        }

        /// <summary>
        /// 默认Layout
        /// </summary>
        /// <returns></returns>
        public UserControl CreateDefaultLayout()
        {
            var userControl = new UserControl();

            userControl.SetDefaultFontConfig();
            // The grid and the hint bar share one Grid cell, so the bottom-aligned hint is drawn
            // over the last rows.
            Grid layoutRoot = new Grid();
            layoutRoot.Children.Add(_data_grid);
            layoutRoot.Children.Add(Tipborder);
            userControl.Content = layoutRoot;
            return userControl;
        }

        public override void StartDataFeed()
        {
            // A zero RowCount means the widget has not been sized yet. OnSizeChanged starts the
            // load later.
            if (RowCount == 0)
            {
                return;
            }
            RequestAllStart();
        }

        public override void StopDataFeed()
        {
            // Clearing the cache also blanks the visible rows.
            HistoryPushJobs?.Stop();
            HistoryPushJobs?.Clear();

            ClearBigList();
        }

        public override void MarketChanged(string market)
        {
            // The feed restarts only for a two-character market string found at index 1 of the
            // security's market name.
            if (market.Length == 2 && !Core.Security.IsNullOrBad(Security) && Security.Market.ToString().IndexOf(market) == 1)
            {
                RestartDataFeed();
            }
        }

        public override bool isLogicSealMember
        {
            // Always true. Assigned values are ignored.
            get { return true; }
            set
            { }
        }

        #region prv
        /// <summary>
        /// 绑定时间列表，特殊处理避免空格刷新很多次
        /// </summary>
        /// <param name="e"></param>
        /// <param name="width"></param>
        private void BindTemplateColumnWithTime(DataGridAutoGeneratingColumnEventArgs e, double width)
        {
            // Builds a template column whose cells are Labels bound to the time value through
            // Count_Convert with _id 4, instead of the text column used for the other fields.
            var HeaderTemplate = new System.Windows.Controls.Primitives.DataGridColumnHeader();
            HeaderTemplate.Content = e.PropertyName;
            HeaderTemplate.SetValue(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Center);
            HeaderTemplate.SetValue(Border.BorderThicknessProperty, new Thickness(0, 0, 1, 1));
            DataGridTemplateColumn col_def = new DataGridTemplateColumn
            {
                Header = HeaderTemplate
            };
            DataTemplate datatempate = new DataTemplate();
            FrameworkElementFactory element = new FrameworkElementFactory(typeof(Label));
            element.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            Binding tempatebind = new Binding(e.PropertyName);
            var convert = new Count_Convert();
            tempatebind.Converter = convert;
            convert._id = 4;
            element.SetValue(ContentControl.ContentProperty, tempatebind);
            element.SetValue(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Left);
            element.SetValue(Border.PaddingProperty, ThickNessHelper.zero);
            datatempate.VisualTree = element;
            col_def.CellTemplate = datatempate;
            col_def.Width = width;
            e.Column = col_def;
        }

        /// <summary>
        /// 清除缓存数据，不用回调改变订单数据
        /// </summary>
        private void ClearBigList()
        {
            // Also resets PushCount and repaints, so the next push decision starts from an empty
            // cache.
            lock (_sync)
            {
                BigDataList.Clear();
                PushCount = 0;
                ShowDataToView(0, BigDataList);
            }
        }

        private int GetBigDataListCount()
        {
            // Read under the lock so the count matches a cache that history replies and pushes may
            // be changing.
            lock (_sync)
            {
                return BigDataList.Count;
            }
        }
        #endregion prv
    }
}
